// The player's profile: the account it belongs to, the player's name and portrait, the game state, and whether it waits to be synced.
public class UserProfile
{
    public static UserProfile current;

    public UserAccount account = new UserAccount();
    public UserInfo userInfo = new UserInfo();
    public GameInfo gameInfo = new GameInfo();
    public ProfileInfo profileInfo = new ProfileInfo();
}
