using System.Collections.Generic;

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

    // The arena's art, which the main menu's Duel button needs, is on the device.
    public static bool AssetsBundleDownloaded()
    {
        return MonoSingleton<ResourceManager>.instance.IsTagedFileLoaded(new List<string>() { "pvethemebg", "pvethemetitle", "pvpkeyrewardhelp", "pvpthemebanner", "Post1015" });
    }
}
