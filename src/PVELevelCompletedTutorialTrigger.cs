// Tutorial trigger: the player leaves a won or completed level's result (data: the mission id).
public class PVELevelCompletedTutorialTrigger
{
}
