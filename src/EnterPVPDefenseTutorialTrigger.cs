// Tutorial trigger: the arena's defense record page opens.
public class EnterPVPDefenseTutorialTrigger
{
}
