// Tutorial trigger: a level's story ends or is skipped (data: the mission id).
public class PVELevelTutorialTrigger
{
}
