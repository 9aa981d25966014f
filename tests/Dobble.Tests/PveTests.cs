// PVE: the first tutorial a new player starts in, a level won through the chapter and level pages, and the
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

    // The player's server record.
    JsonNode Record()
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")));
        return state["Players"][UserProfile.current.account.id];
    }

    // The server's copy of the player's progress of a level ("chapter_level").
    JsonNode ServerProgress(string key)
    {
        return Record()["Game"]["PVEProgress"][key];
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

    // Plays the running battle to its end as a player who finds the symbol the two cards share until the score reaches the cap.
    // A tap comes a frame after the cards settle, as a player's would.
    void PlayBattle(int scoreCap = int.MaxValue)
    {
        bool settled = false;
        float end = Time.unscaledTime + 300f;
        while (BattleManager.Instance.gameState != BattleManager.EGameState.COMPLETE)
        {
            Assert.True(Time.unscaledTime < end, "the battle did not end; " + Taps.Where());
            CardController cards = BattleManager.Instance.cardController;
            bool idle = cards != null && cards.cardList.Count > 1 && cards.cardStateController.CheckIdle()
                && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT;
            bool tap = settled && idle && BattleManager.Instance.scoreManager.GetTotalScore() < scoreCap;
            settled = idle;
            if (tap)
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

    // Selects a level on the open level page, as a tap on its item does, and fights it through the footer.
    void FightLevel(int level)
    {
        Run(1f); // the page scrolls to the latest open level and selects it
        UIControlLevelItem item = Object.FindObjectsOfType<UIControlLevelItem>().Single(i => i.isActiveAndEnabled && i.data.level == level);
        if (!item._selected)
        {
            Find<UIControlLevelPage>().OnClickMissionItem(item);
        }
        Tap("UIControlFooter._btnFight");
        Assert.True(RunUntil(() => BattleManager.Instance.gameState == BattleManager.EGameState.INGAME, 10f), Taps.Where());
        if (item.data.intro != null)
        {
            ReadStory();
        }
    }

    // Leaves the result dialog for the level page (an outro plays after a win; a last push, at half speed, comes before it).
    UIBase LeaveResult()
    {
        Assert.True(RunUntil(() => Find<UIDialogPVEWinNew>() != null || Find<UIDialogPVELoseNew>() != null, 20f), "no result dialog; " + Taps.Where());
        UIBase dialog = (UIBase)Find<UIDialogPVEWinNew>() ?? Find<UIDialogPVELoseNew>();
        bool outro = dialog is UIDialogPVEWinNew && BattleManager.Instance.battleData.outro != null;
        Tap(dialog is UIDialogPVEWinNew ? "UIDialogPVEWinNew.btnContinue" : "UIDialogPVELoseNew.btnNext");
        if (outro)
        {
            ReadStory();
        }
        Assert.True(RunUntil(() => Find<UIControlLevelPage>() != null, 10f), Taps.Where());
        return dialog;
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
        Tap("UIDialogNewUnlocked.btnOk"); // the level's first win brings the first dobble, shown in its preview
        Tap("UIDialogPreview._btnGotIt");

        Assert.True(RunUntil(() => !TutorialManager.instance.IsInTutorial && Find<UISceneMainMenu>() != null, 10f), Taps.Where());
        Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
        Assert.True(Progress(983).starRecord > 0);
        Assert.Equal("Dobble_1", DobbleDataManager.instance.GetEquiped().Single().dobbleID);

        Restart();
        Run(2);
        Assert.False(TutorialManager.instance.IsInTutorial);
        Assert.True(IsOpen("UISceneMainMenu"));
        Assert.True(Game.dobbleInfos.ContainsKey("Dobble_1"), "the first dobble is not kept");
    }

    // A new guest from the login into the first tutorial's battle.
    void StartTheTutorialBattle()
    {
        StartGame();
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        Assert.True(RunUntil(() => TutorialManager.instance.IsInTutorial && BattleManager.Instance.gameState == BattleManager.EGameState.INGAME, 10f), Taps.Where());
    }

    [Fact]
    public void TheTutorialsGoldAndProgressReachTheRecordBeforeTheLoginReward()
    {
        StartTheTutorialBattle();
        int gold = Game.gold;
        PlayBattle();
        Tap("UIDialogPVEWinNew.btnContinue");
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview._btnGotIt");
        Tap("UIDialogLoginReward.btnGetReward");
        Tap("UIDialogLoginReward.btnOk");
        Tap("UISceneMainMenu.OnClickStory");

        Assert.Equal(gold + 50 + 100, Game.gold); // the tutorial level's 50 and the first day's 100
        Assert.Equal(Game.gold, (int)Record()["VirtualCurrency"]["SC"]);
        Assert.True((bool)Record()["Game"]["TutorialProgress"]["1"]);
    }

    [Fact]
    public void ANewPlayerWhoLosesTheTutorialRetriesItAndWins()
    {
        StartTheTutorialBattle();
        PlayBattle(0);
        Tap("UIDialogPVELoseNew.btnRetry");
        Assert.True(RunUntil(() => BattleManager.Instance.gameState == BattleManager.EGameState.INGAME, 10f), Taps.Where());
        PlayBattle();
        Tap("UIDialogPVEWinNew.btnContinue");
        Tap("UIDialogNewUnlocked.btnOk");
        Tap("UIDialogPreview._btnGotIt");

        Assert.True(RunUntil(() => !TutorialManager.instance.IsInTutorial && Find<UISceneMainMenu>() != null, 10f), Taps.Where());
        Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
    }

    [Fact]
    public void SkippingTheTutorialEndsThemAllForGoodWithTheFirstDobble()
    {
        StartGame();
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        Tap("TutorialManager._btnSkipTutorial");

        Assert.True(RunUntil(() => Find<UIDialogGetReward>() != null, 10f), Taps.Where());
        Assert.False(TutorialManager.instance.IsInTutorial);
        Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
        Assert.NotEqual(BattleManager.EGameState.INGAME, BattleManager.Instance.gameState);
        Run(5); // the quit battle stops with its session: it does not finish as a lost match
        Assert.DoesNotContain("match_stop", File.ReadAllText(Path.Combine(dataFolder, "Analytics.log")));
        Tap("UIDialogGetReward._btnClose"); // the skip's reward brings the first dobble, equipped
        Assert.Equal("Dobble_1", DobbleDataManager.instance.GetEquiped().Single().dobbleID);

        Restart();
        Run(2);
        Assert.False(TutorialManager.instance.IsInTutorial);
        Assert.All(new[] { 5, 9, 10, 11, 12, 17 }, id => Assert.True(TutorialProgressRecorder.IsTutorialCompleted(id)));
    }

    [Fact]
    public void AChapterWithItsFirstLevelLockedShowsItLockedAndTheReturnsLeadBackToTheMainMenu()
    {
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickStory");
        Tap("UIControlChapterItem@2._button");
        Run(1f); // the level list slides in
        Assert.Equal(2, UIControlLevelPage._currentChapterIndex);
        Assert.True(Object.FindObjectsOfType<UIControlLevelItem>().Single(i => i.isActiveAndEnabled && i.data.level == 1).locked);

        Tap("UIControlFooter._btnReturn");
        Assert.False(IsOpen("UISceneLevelPage"));
        Tap("UIControlChapterPage.OnClickReturn");
        Assert.False(IsOpen("UISceneStory"));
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

        // 100 gold for the first clear (PVEReward)
        Assert.Equal(100, win.rewards["SC"]);
        Assert.True(Progress(1001).starRecord >= 1);
        Assert.False(Progress(1002).locked);
        Assert.False((bool)ServerProgress("1_2")["locked"]);

        Restart();
        Assert.False(Progress(1002).locked);
        Assert.Equal(gold + 100, Game.gold);
    }

    [Fact]
    public void EachLevelStartsInTheModeItsDataNamesAndALossOffersARetryForEnergy()
    {
        StartNewGuest();
        Progress(1002).locked = false;
        Progress(1003).locked = false;
        OpenFirstChapter();

        FightLevel(1);
        Assert.Equal(EGameMode.TIME_CHALLENGE, BattleManager.Instance.currentGameModeEntity.currentGameMode);
        PlayBattle(0);
        int energy = Game.energy;
        Assert.True(RunUntil(() => Find<UIDialogPVELoseNew>() != null, 10f), "no lose dialog; " + Taps.Where());
        Tap("UIDialogPVELoseNew.btnRetry");
        ReadStory();
        Assert.Equal(energy - 1, Game.energy);
        PlayBattle(0);
        Assert.IsType<UIDialogPVELoseNew>(LeaveResult());
        Assert.Equal(0, Progress(1001).starRecord);

        PVEDataManager.instance.chapterList[0][1].hasLastHurrah = true; // a last push once the steps run out
        FightLevel(2);
        Assert.Equal(EGameMode.STEP_BY_STEP, BattleManager.Instance.currentGameModeEntity.currentGameMode);
        PlayBattle();
        LeaveResult();

        FightLevel(3);
        Assert.Equal(EGameMode.AI_PVP, BattleManager.Instance.currentGameModeEntity.currentGameMode);
    }

    [Fact]
    public void LosingALevelWithNoStoredProgressReturnsToTheLevelPage()
    {
        StartNewGuest();
        Game.pveProgressInfos.Remove(1001);
        OpenFirstChapter();
        FightLevel(1);
        PlayBattle(0);
        Assert.IsType<UIDialogPVELoseNew>(LeaveResult());
    }

    [Fact]
    public void TheBattleAfterAWonStepLevelPlaysToItsResult()
    {
        StartNewGuest();
        BattleData step = PVEDataManager.instance.chapterList[0][1];
        // two pairs and combos, and a deal whose last match leaves symbols in the battle's pool
        step.percentHave2Matchable = 1f;
        step.percentRefillForDuplication = 1f;
        Random.InitState(12345);
        Progress(1002).locked = false;
        Progress(1003).locked = false;
        OpenFirstChapter();
        FightLevel(2);
        PlayBattle();
        LeaveResult();

        FightLevel(3);
        PlayBattle();
        Assert.IsType<UIDialogPVEWinNew>(LeaveResult());
    }

    [Fact]
    public void ALevelsFirstWinBringsItsServerReward()
    {
        StartNewGuest();
        Progress(1003).locked = false;
        int gems = Game.gem;
        OpenFirstChapter();

        FightLevel(3);
        PlayBattle();
        Assert.Equal(5, ((UIDialogPVEWinNew)LeaveResult()).rewards["HC"]); // PVEReward's server reward of level 3
        Assert.Equal(gems + 5, Game.gem);
        Assert.Equal(gems + 5, (int)Record()["VirtualCurrency"]["HC"]);
    }

    [Fact]
    public void StarsFollowTheScoreTheBestRecordStaysAndARepeatWinGivesTheFarmReward()
    {
        StartNewGuest();
        BattleData data = PVEDataManager.instance.chapterList[0][0];
        OpenFirstChapter();

        FightLevel(1);
        PlayBattle();
        int best = BattleManager.Instance.scoreManager.GetTotalScore();
        UIDialogPVEWinNew first = (UIDialogPVEWinNew)LeaveResult();
        Assert.Equal(data.GetStar(best), Progress(1001).starRecord);
        Assert.Equal(best, Progress(1001).score);
        Assert.Equal(100, first.rewards["SC"]);

        FightLevel(1);
        PlayBattle(data.oneStarScore);
        Assert.True(BattleManager.Instance.scoreManager.GetTotalScore() < best);
        UIDialogPVEWinNew repeat = (UIDialogPVEWinNew)LeaveResult();
        Assert.Equal(data.GetStar(best), Progress(1001).starRecord);
        Assert.Equal(best, Progress(1001).score);
        Assert.Equal(20, repeat.rewards["SC"]);
    }

    [Fact]
    public void WithoutEnergyTheFightOpensTheShopForEnergyAndGemsRefillIt()
    {
        StartNewGuest();
        Game.energy = 0;
        int gems = Game.gem;
        OpenFirstChapter();

        Tap("UIControlFooter._btnFight");
        Assert.True(RunUntil(() => Find<UIDialogBuyEnergy>() != null, 5f));
        Assert.NotEqual(BattleManager.EGameState.INGAME, BattleManager.Instance.gameState);

        Tap("UIDialogBuyEnergy._btnGemBuy");
        Tap("UIDialogBuyEnergy._btnConfirmBuy");
        Assert.True(RunUntil(() => Game.energy == GameConfig.GetValue<int>("EnergyMax"), 5f));
        Assert.Equal(gems - GameConfig.GetValue<int>("GemCostForEnergy"), Game.gem);
    }

    [Fact]
    public void EnergyComesBackOneARechargeTimeUpToTheMaximum()
    {
        StartNewGuest(false);
        int rate = GameConfig.GetValue<int>("EnergyRechargeRate");
        Game.energy = 3;
        Game.lastEnergyRechargeTime = TimeManager.instance.serverStampSeconds - 2 * rate - 10;
        UserProfileManager.instance.Save();

        Restart();
        Assert.Equal(5, Game.energy);
        Assert.InRange(TimeManager.instance.serverStampSeconds - Game.lastEnergyRechargeTime, 10, 15);

        Game.lastEnergyRechargeTime -= 100 * rate;
        UserProfileManager.instance.Save();
        Restart();
        Assert.Equal(GameConfig.GetValue<int>("EnergyMax"), Game.energy);
    }
}
