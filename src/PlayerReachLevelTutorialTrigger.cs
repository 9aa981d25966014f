// Tutorial trigger: the player levels up (data: the new level).
public class PlayerReachLevelTutorialTrigger
{
}
