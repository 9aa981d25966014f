// Flags the tutorial steps wait on, set by the screens as the player gets there.
public static class TutorialConditions
{
    public static bool IsNextButtonReady;
    public static bool IsReadyToNextTutorial;
    public static bool IsTutorialArenaBoxUnlockStarted;
    public static bool IsTutorialArenaBoxOpened;
    public static bool IsTutorialRewardBoxGet;
    public static bool isCloseArenaPopup;
    public static bool IsOfferFinishPopup;
}
