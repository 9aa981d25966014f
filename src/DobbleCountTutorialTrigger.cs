// Tutorial trigger: the arena page is shown (data: how many dobbles the player has).
public class DobbleCountTutorialTrigger
{
}
