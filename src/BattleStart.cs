using System.Collections;

// How every game mode begins: the intro story if the battle has one, the view, the cards, then the 3-2-1 countdown.
public static class BattleStart
{
    public static IEnumerator Run(DobbleGameMode gameMode)
    {
        StoryController story = gameMode.storyController;
        if (story != null && story.IntroStoryState == StoryController.EStoryState.enable_play)
        {
            gameMode.gameModeState = DobbleGameMode.EGameModeState.STORYING;
            gameMode.view.SetIntroStoryDisplay(true);
            story.PlayIntroStory();
            while (story.IntroStoryState == StoryController.EStoryState.playing)
            {
                yield return null;
            }
        }
        gameMode.view.SetIntroStoryDisplay(false);

        gameMode.gameModeState = DobbleGameMode.EGameModeState.INITING;
        gameMode.view.InitView();
        if (gameMode.cardController != null)
        {
            gameMode.cardController.InitCardController();
        }
        else
        {
            gameMode.cardControllerClassic.InitCardControllerClassic();
        }
        yield return null;

        if (!MonoSingleton<TutorialManager>.instance.IsInTutorial || DobbleGameMode.isAvailableStartCDInTutorial)
        {
            gameMode.gameModeState = DobbleGameMode.EGameModeState.COUNTDOWN;
            yield return gameMode.StartCountdown();
        }
        int[] trickType = BattleManager.Instance.battleData.trickType;
        AudioManager.Instance.PlayBGM(trickType == null || trickType.Length == 0 ? "BGM_InGame" : "BGM_InGameBoss", 1, true, true);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }
}
