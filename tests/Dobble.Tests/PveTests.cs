// PVE (issue 7): the first tutorial a new player starts in, a level won through the chapter and level pages, and the
// rules they rest on: the mode from the level data, stars and best records, first-time and repeat rewards, energy.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class PveTests : GameTest
{
    static GameInfo Game
    {
        get { return UserProfile.current.gameInfo; }
    }

    static PVEProgressInfo Progress(int missionId)
    {
        return Game.pveProgressInfos[missionId];
    }

    // The server's copy of the player's progress of a level ("chapter_level").
    JsonNode ServerProgress(string key)
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")));
        return state["Players"][UserProfile.current.account.id]["Game"]["PVEProgress"][key];
    }

    // Taps the story's next arrow until it closes.
    void ReadStory()
    {
        Assert.True(RunUntil(() => Find<UIStoryDisplay>() != null, 20f), "the story did not show; " + Taps.Where());
        for (int i = 0; i < 10 && Find<UIStoryDisplay>() != null; i++)
        {
            Tap("UIStoryDisplay.OnClickNext");
        }
        Assert.Null(Find<UIStoryDisplay>());
    }

    // Plays the running battle to its end as a player who always finds the symbol the two cards share; false: taps nothing.
    void PlayBattle(bool play = true)
    {
        while (BattleManager.Instance.gameState != BattleManager.EGameState.COMPLETE)
        {
            CardController cards = BattleManager.Instance.cardController;
            if (play && cards != null && cards.cardList.Count > 1 && cards.cardStateController.CheckIdle()
                && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
            {
                List<int> bottom = cards.symbolListB.Select(s => s.GetComponent<Symbol>().symbolID).ToList();
                Symbol shared = cards.symbolListA.Select(s => s.GetComponent<Symbol>()).FirstOrDefault(s => bottom.Contains(s.symbolID));
                if (shared != null)
                {
                    Tap("Symbol@" + shared.name + ".OnPointerDown");
                    continue;
                }
            }
            Engine.Frame();
        }
    }

    // Opens the first chapter's level page from the main menu; it selects the latest open level.
    void OpenFirstChapter()
    {
        Tap("UISceneMainMenu.OnClickStory");
        Tap("UIControlChapterItem._button");
        Assert.True(RunUntil(() => Find<UIControlFooter>() != null && Find<UIControlFooter>().isActiveAndEnabled, 5f));
        Assert.Equal(1, UIControlLevelPage._currentChapterIndex);
    }

    [Fact]
    public void ANewPlayerPlaysTheFirstTutorialToTheMainMenu()
    {
        StartGame();
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        Assert.True(RunUntil(() => TutorialManager.instance.IsInTutorial), "no tutorial started; " + Taps.Where());
        Assert.Equal(1, TutorialManager.instance.currentTutorial.tutorialId);
        Assert.True(RunUntil(() => BattleManager.Instance.gameState == BattleManager.EGameState.INGAME, 10f));
        Assert.Equal(983, BattleManager.Instance.battleData.missionId);
        Assert.False(IsOpen("UISceneMainMenu"));

        PlayBattle();
        Tap("UIDialogPVEWinNew.btnContinue");

        Assert.True(RunUntil(() => !TutorialManager.instance.IsInTutorial && Find<UISceneMainMenu>() != null, 10f), Taps.Where());
        Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
        Assert.True(Progress(983).starRecord > 0);

        Restart();
        Run(2);
        Assert.False(TutorialManager.instance.IsInTutorial);
        Assert.True(IsOpen("UISceneMainMenu"));
    }

    [Fact]
    public void WinningALevelThroughTheLevelPageGivesStarsAndRewardsAndOpensTheNextLevel()
    {
        StartNewGuest();
        int gold = Game.gold;
        int energy = Game.energy;
        Assert.True(Progress(1002).locked);
        OpenFirstChapter();

        Tap("UIControlFooter._btnFight");
        ReadStory();
        Assert.Equal(EGameMode.TIME_CHALLENGE, BattleManager.Instance.currentGameModeEntity.currentGameMode);
        Assert.Equal(energy - 1, Game.energy);
        PlayBattle();

        Assert.True(RunUntil(() => Find<UIDialogPVEWinNew>() != null, 10f), "no win dialog; " + Taps.Where());
        UIDialogPVEWinNew win = Find<UIDialogPVEWinNew>();
        Tap("UIDialogPVEWinNew.btnContinue");
        ReadStory();
        Assert.True(RunUntil(() => Find<UIControlLevelPage>() != null, 10f), Taps.Where());

        // 100 gold for the first clear (PVEReward) and the server's mission mail (50)
        Assert.Equal(150, win.rewards["SC"]);
        Assert.True(Progress(1001).starRecord >= 1);
        Assert.False(Progress(1002).locked);
        Assert.False((bool)ServerProgress("1_2")["locked"]);

        Restart();
        Assert.False(Progress(1002).locked);
        Assert.Equal(gold + 150, Game.gold);
    }
}
