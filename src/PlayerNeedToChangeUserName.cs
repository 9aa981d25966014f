// Tutorial trigger: the player has not chosen a name after a duel.
public class PlayerNeedToChangeUserName
{
}
