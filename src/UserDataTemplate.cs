// The player's arena values as the server holds them.
public class UserDataTemplate
{
    public int duelPoint;
    public int experience;
    public int gold;
    public int pvpStar;
}
