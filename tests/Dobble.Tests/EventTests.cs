// Daily missions, events (gold rush), login rewards and the gift screen, and the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Linq;
using Dobble;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests : GameTest
{
    static GameInfo Game
    {
        get { return UserProfile.current.gameInfo; }
    }

    static DailyMissionsStatus Missions
    {
        get { return DailyMissonController.instance.DMStatusInfos; }
    }

    // The active component of that type on the object of that name or showing that text.
    static T Find<T>(string name) where T : Component
    {
        return (T)Taps.Find(typeof(T), name);
    }

    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
    }

    static void WinTrophies(int count)
    {
        DailyMissonController.instance.UpdateMission(EMissionType.win_x_trophies, DailyMissonController.ECompareType.None, 0, "-1", count);
    }

    [Fact]
    public void TheDaysMissionsRunOutAtTheDailyHourAndComeBackNew()
    {
        StartNewGuest();
        // The three days of DailyMissions.xml follow each other from 2017-01-01 on, each with its shop mission.
        System.DateTime now = TimeUtility.ToDateTimeUTC(TimeManager.instance.serverStampSeconds);
        string shopMission = new[] { "DM_gem_purchase", "DM_buy_cards", "DM_use_energy" }[((now.Date - new System.DateTime(2017, 1, 1)).Days + 1) % 3];
        Assert.Equal(new[] { "DM_win_challenge", "DM_win_trophies", shopMission }, Missions.missions.Keys.ToArray());
        System.DateTime end = now.Date.AddHours(16) > now ? now.Date.AddHours(16) : now.Date.AddHours(40);
        Assert.Equal(TimeUtility.UTCToStamp(end) * 1000, Missions.endTimestamp);

        // They run out while the dialog is closed: new ones, with nothing done, and the server has them.
        WinTrophies(25);
        Missions.endTimestamp = TimeManager.instance.serverStampMilliseconds - 1;
        Run(0.5f);
        Assert.Equal(TimeUtility.UTCToStamp(end) * 1000, Missions.endTimestamp);
        Assert.All(Missions.missions.Values, m => Assert.Equal(0, m.progress));
        EditRecord(me => Assert.Equal(0, (int)JsonNode.Parse((string)me["UserData"]["DailyMissionStatus"])["missionsStatus"]["DM_win_trophies"]["progress"]));

        // They run out while the dialog shows them: it shows the new ones.
        WinTrophies(25);
        Tap("UISceneMainMenu.OnClickDailyMission");
        Assert.True(RunUntil(() => Find<UIControlMissionCell>("25/20") != null, 5f), Taps.Where());
        Missions.endTimestamp = TimeManager.instance.serverStampMilliseconds - 1;
        Run(0.5f);
        Assert.Null(Find<UIControlMissionCell>("25/20"));
        Assert.Equal(3, Object.FindObjectsOfType<UIControlMissionCell>().Length);
        Assert.NotNull(Find<UIControlMissionCell>("0/20"));
    }

    [Fact]
    public void ProgressCountsUpToTheGoalAndDoneMissionsOpenTheProgressRewardsOnce()
    {
        StartNewGuest();
        WinTrophies(12);
        Assert.Equal(12, Missions.missions["DM_win_trophies"].progress);
        Assert.False(Missions.missions["DM_win_trophies"].isFinished);
        DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "1", 12);
        WinTrophies(0);
        Assert.Equal(12, Missions.missions["DM_win_trophies"].progress);
        WinTrophies(12);
        Assert.True(Missions.missions["DM_win_trophies"].isFinished);
        WinTrophies(12);
        Assert.Equal(24, Missions.missions["DM_win_trophies"].progress);
        Assert.Equal(1, Missions.progress);

        // One mission done opens the first progress reward, once; the second needs two.
        Tap("UISceneMainMenu.OnClickDailyMission");
        Run(0.5f);
        int gold = Game.gold, gem = Game.gem;
        Tap("InputListener@ProgressReward2.OnPointerClick");
        Tap("InputListener@ProgressReward1.OnPointerClick");
        Assert.True(RunUntil(() => Game.gold == gold + 100, 5f), Taps.Where());
        Tap("InputListener@ProgressReward1.OnPointerClick");
        Run(1);
        Assert.Equal(gold + 100, Game.gold);
        Assert.Equal(gem, Game.gem);
        Assert.Equal(1, Missions.rewardRecord);
        EditRecord(me => Assert.Equal(1, (int)JsonNode.Parse((string)me["UserData"]["DailyMissionStatus"])["rewardRecord"]));
    }

    [Fact]
    public void TheThirdProgressRewardsBoxArrivesOpenedWithItsCardsOnTheRecord()
    {
        StartNewGuest();
        foreach (string id in Missions.missions.Keys.ToList())
        {
            MissionTemplateInfo mission = DailyMissionConfig.GetMissionTemplate(id);
            DailyMissonController.instance.UpdateMission(mission.missionType, DailyMissonController.ECompareType.None, 0, "-1", mission.paraX);
        }
        Tap("UISceneMainMenu.OnClickDailyMission");
        Run(0.5f);
        int gold = Game.gold;
        for (int i = 1; i <= 2; i++)
        {
            Tap("InputListener@ProgressReward" + i + ".OnPointerClick");
            Assert.True(RunUntil(() => Missions.rewardRecord == i, 5f), Taps.Where());
            Assert.Null(Find<UISceneOpenBox>());
        }
        Assert.Equal(gold + 100, Game.gold);

        Tap("InputListener@ProgressReward3.OnPointerClick");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), "no box opened; " + Taps.Where());
        Assert.Equal(UISceneOpenBox.EBoxType.MissionBox, Find<UISceneOpenBox>().BoxType);
        // the bronze box holds 100 gold and two rolls of two cards
        Assert.True(RunUntil(() => Game.gold == gold + 200, 5f), Taps.Where());
        Assert.Equal(4, Game.inventoryItems.Values.Where(i => i.id.Contains("Card_")).Sum(i => i.count));
        EditRecord(me =>
        {
            Assert.Equal(gold + 200, (int)me["VirtualCurrency"]["SC"]);
            Assert.Equal(4, me["Inventory"].AsArray().Where(i => ((string)i["ItemId"]).Contains("Card_")).Sum(i => (int)i["RemainingUses"]));
            Assert.DoesNotContain(me["Inventory"].AsArray(), i => (string)i["ItemId"] == "Bx_Shop_Bronze");
        });
    }

    [Fact]
    public void TheTaskMessageSlidesInTheGoldRushsMessagesThenTheMissionsOnes()
    {
        StartNewGuest();
        UIControlEventTaskMessage toast = TournamentController.instance.uiControlTaskMessage;
        toast.SetMessage(new List<string> { "gold rush 1", "gold rush 2" });
        List<string> missions = new List<string>();
        WinTrophies(20);
        DailyMissonController.instance.UpdateMission(EMissionType.win_x_trophies, DailyMissonController.ECompareType.None, 0, "-1", 20, missions);
        Assert.Empty(missions);
        DailyMissonController.instance.UpdateMission(EMissionType.win_x_time_in_challenge, DailyMissonController.ECompareType.None, 0, "-1", 1, missions);
        Assert.Equal(new[] { "Done: Win 1 challenge" }, missions);
        toast.SetDailyMission(missions);
        toast.OnShow();
        Text title = Field<Text>(toast, "_txtTitle"), message = Field<Text>(toast, "_txtMessage");
        Assert.Equal("Gold rush", title.text);
        Assert.Equal("gold rush 1", message.text);
        Run(3.5f);
        Assert.Equal("gold rush 2", message.text);
        Run(3.5f);
        Assert.Equal("Daily missions", title.text);
        Assert.Equal("Done: Win 1 challenge", message.text);
        Run(3.5f);
        Assert.False(toast.gameObject.activeSelf);
    }

    // A new guest opens the arena from the main menu, takes its level's reward and gets an opponent.
    void OpenArena()
    {
        PlayerPrefs.SetInt("isSkipRewardBack", 0);
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickDuel");
        Tap("UIDialogPlayerLevelup._btnOpen");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 10f), "no level-up box; " + Taps.Where());
        Run(5);
        Tap("UISceneOpenBox.OnOKBtnClick");
        Assert.True(RunUntil(() => Find<UISceneTournament>() != null && TournamentController.isFinishGetAIInfo && TournamentController.isFinishGetPVPBattleResult), "no opponent; " + Taps.Where());
    }

    static List<int> Ids(List<GameObject> symbols)
    {
        return symbols.Select(s => s.GetComponent<Symbol>().symbolID).ToList();
    }

    // A match the player wins: it taps the symbol its cards share whenever they are still, to the result's upload.
    void WinMatch()
    {
        Tap("UILayoutPVPMainPage._btnFight");
        Assert.True(RunUntil(() => BattleManager.Instance.currentGameModeEntity != null
            && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING, 30f), "no match; " + Taps.Where());
        while (Find<UIDialogDuelResult>() == null && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING)
        {
            CardController cards = BattleManager.Instance.cardController;
            if (cards.cardStateController.CheckIdle() && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
            {
                List<int> bottom = Ids(cards.symbolListB);
                Tap("Symbol@Symbol" + Ids(cards.symbolListA).FirstOrDefault(bottom.Contains) + ".OnPointerDown");
            }
            Run(0.3f);
        }
        Assert.True(RunUntil(() => Find<UIDialogDuelResult>() != null, 120f), "no result; " + Taps.Where());
        Assert.True(RunUntil(() => TournamentController.isFinishUpLoadBattleResult && TournamentController.isFinishGetPVPBattleResult, 10f), "not uploaded");
        Assert.Equal(UIDialogDuelResult.EResult.Win, Field<UIDialogDuelResult.EResult>(TournamentController.instance, "_curResultType"));
    }

    [Fact]
    public void AWonMatchFinishesAMissionWhoseRewardIsClaimedOnce()
    {
        OpenArena();
        WinMatch();
        Assert.True(Missions.missions["DM_win_trophies"].isFinished);

        // The server keeps the missions' progress: the program started again shows it from the main menu.
        Restart();
        Tap("UISceneMainMenu.OnClickDailyMission");
        string progress = Missions.missions["DM_win_trophies"].progress + "/20";
        Assert.True(RunUntil(() => Find<UIControlMissionCell>(progress) != null, 5f), "the trophies mission is not shown; " + Taps.Where());
        Run(0.5f);
        int gem = Game.gem;
        Tap("UIControlMissionCell@" + progress + "._btnClaim");
        Assert.True(RunUntil(() => Game.gem == gem + 5, 5f), Taps.Where());
        Assert.False(Field<Button>(Find<UIControlMissionCell>(progress), "_btnClaim").gameObject.activeSelf);
        EditRecord(me => Assert.True((bool)JsonNode.Parse((string)me["UserData"]["DailyMissionStatus"])["missionsStatus"]["DM_win_trophies"]["isGotReward"]));

        DailyMissonController.instance.GetReward("DM_win_trophies", Vector3.zero);
        Run(1);
        Assert.Equal(gem + 5, Game.gem);
    }

    // The player's record on the server stand-in, changed by edit and read again by the server.
    void EditRecord(System.Action<JsonNode> edit)
    {
        string file = Path.Combine(dataFolder, "PlayFabServer.json");
        JsonNode state = JsonNode.Parse(File.ReadAllText(file));
        edit(state["Players"][UserProfile.current.account.id]);
        File.WriteAllText(file, state.ToJsonString());
        typeof(PlayFab.PlayFabClientAPI).Assembly.GetType("PlayFab.Internal.PlayFabServer").GetMethod("Discard").Invoke(null, null);
    }

    // The login reward dialog as it shows at the main menu: the day to claim lit, then its claim.
    void ClaimLoginReward(int day)
    {
        Assert.True(RunUntil(() => Find<UIDialogLoginReward>() != null, 5f), "no login reward; " + Taps.Where());
        Run(1);
        Transform[] days = Field<Transform[]>(Find<UIDialogLoginReward>(), "rewardLists");
        Assert.Equal(new[] { day }, Enumerable.Range(1, 7).Where(d => days[d - 1].parent.Find("SunShineMask").gameObject.activeSelf));
        Tap("UIDialogLoginReward.btnGetReward");
        Assert.True(RunUntil(() => Field<Button>(Find<UIDialogLoginReward>(), "btnOk").isActiveAndEnabled, 5f), Taps.Where());
        Tap("UIDialogLoginReward.btnOk");
        Assert.False(IsOpen("UIDialogLoginReward"));
    }

    [Fact]
    public void TheLoginRewardOpensOnANewDayAndPaysOnce()
    {
        StartNewGuest(false);
        int gold = Game.gold;
        ClaimLoginReward(1);
        Assert.Equal(gold + 100, Game.gold);
        Assert.Equal(string.Format("{0:n0}", gold + 100), Field<Text>(Find<UIControlPlayerInfo>(), "_txtGold").text);

        Restart();
        Run(1);
        Assert.False(IsOpen("UIDialogLoginReward"));
        Assert.Equal(gold + 100, Game.gold);

        EditRecord(me => me["Game"]["LoginReward"]["nextGetRewardTimestamp"] = 0);
        Restart();
        ClaimLoginReward(2);
        Assert.Equal(gold + 300, Game.gold);
        Assert.Equal(3, Game.loginRewardInfo.dayIndex);
    }

    [Fact]
    public void TheSeventhDaysBoxComesOpenedWithItsContents()
    {
        StartNewGuest();
        EditRecord(me =>
        {
            me["Game"]["LoginReward"]["dayIndex"] = 7;
            me["Game"]["LoginReward"]["nextGetRewardTimestamp"] = 0;
        });
        Restart();
        int gold = Game.gold;
        Run(1);
        Tap("UIDialogLoginReward.btnGetReward");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), "no box opened; " + Taps.Where());
        Assert.Equal(UISceneOpenBox.EBoxType.DailyRewardBox, Find<UISceneOpenBox>().BoxType);
        Assert.Equal(gold + 100, Game.gold);
        Assert.Equal(4, Game.inventoryItems.Values.Where(i => i.id.Contains("Card_")).Sum(i => i.count));
        Assert.Equal(8, Game.loginRewardInfo.dayIndex);
    }

    [Fact]
    public void TheGiftScreenPaysAFollowsFreeGemsOnce()
    {
        StartNewGuest();
        int gem = Game.gem;
        Tap("UISceneMainMenu.OnClickFreeGems");
        Assert.True(RunUntil(() => Find<UISceneGiftReward>() != null && Field<RectTransform>(Find<UISceneGiftReward>(), "_rtfInstagram").gameObject.activeSelf, 5f), Taps.Where());
        Assert.Equal("+10", Field<Text>(Find<UISceneGiftReward>(), "_txtInstagram").text);
        Tap("UISceneGiftReward._btnInstagram");
        Assert.True(RunUntil(() => Field<Image>(Find<UISceneGiftReward>(), "_imgCheckInstagram").gameObject.activeSelf, 5f), Taps.Where());
        Assert.Equal(gem + 10, Game.gem);

        Tap("UISceneGiftReward._btnInstagram");
        Run(1);
        Assert.Equal(gem + 10, Game.gem);
        Assert.False(Field<Image>(Find<UISceneGiftReward>(), "_imgCheckYoutube").gameObject.activeSelf);

        Restart();
        Assert.Equal(gem + 10, Game.gem);
        Tap("UISceneMainMenu.OnClickFreeGems");
        Assert.True(RunUntil(() => Find<UISceneGiftReward>() != null && Field<Image>(Find<UISceneGiftReward>(), "_imgCheckInstagram").gameObject.activeSelf, 5f), Taps.Where());
    }

    // The gold rush screen through the events hub, its status from the server.
    UISceneEventGoldRush OpenGoldRush()
    {
        Tap("UISceneMainMenu.OnClickAdventure");
        Tap("UISceneEvent._btnGoldRush");
        Assert.True(RunUntil(() => Find<UIControlGoldRushTaskCell>() != null && !IsLoading(), 10f), "no gold rush tasks; " + Taps.Where());
        Run(0.5f);
        return Find<UISceneEventGoldRush>();
    }

    static bool IsLoading()
    {
        return Field<GameObject>(LoadingManager.instance, "loadingPanel").activeSelf;
    }

    static JsonNode GoldRushRound(JsonNode me, int round)
    {
        return me["Game"]["GoldRush"]["GR_1"]["rounds"][round - 1];
    }

    static void FinishTask(JsonNode me, int task)
    {
        JsonNode status = GoldRushRound(me, 1)["tasks"][task - 1];
        status["progress"] = 5;
        status["finished"] = true;
    }

    // A player of the level the events open at, back at the main menu.
    void LevelUpTo3()
    {
        Game.experience = 150;
        UserProfileManager.instance.Save();
        Restart();
    }

    [Fact]
    public void AnArenaWinMovesAGoldRushTaskOnWhoseRewardIsPaidOnce()
    {
        OpenArena();
        WinMatch();
        EditRecord(me =>
        {
            Assert.True((bool)GoldRushRound(me, 1)["tasks"][0]["finished"]);
            Assert.Equal(1, (int)GoldRushRound(me, 1)["tasks"][1]["progress"]);
            Assert.False((bool)GoldRushRound(me, 1)["tasks"][1]["finished"]);
        });

        LevelUpTo3();
        int gold = Game.gold;
        OpenGoldRush();
        Assert.Equal("1/2", Field<Text>(Find<UIControlGoldRushTaskCell>("200"), "_txtProcess").text);
        Assert.False(Field<Button>(Find<UIControlGoldRushTaskCell>("200"), "_btnClaim").interactable);
        Tap("UIControlGoldRushTaskCell@100._btnClaim");
        Assert.True(RunUntil(() => Game.gold == gold + 100 && !IsLoading(), 5f), Taps.Where());
        Assert.False(Field<Button>(Find<UIControlGoldRushTaskCell>("100"), "_btnClaim").interactable);
        Assert.True(Field<RectTransform>(Find<UIControlGoldRushTaskCell>("100"), "_rtfComplete").gameObject.activeSelf);

        GoldRushEventController.instance.StartGetTaskReward("GR_1", 1, 1);
        Run(1);
        Assert.Equal(gold + 100, Game.gold);
        EditRecord(me => Assert.Equal(gold + 100, (int)me["VirtualCurrency"]["SC"]));
    }

    [Fact]
    public void ARoundWithEveryTaskDoneOpensItsBoxOnceAndTheNextRoundFollows()
    {
        StartNewGuest();
        LevelUpTo3();
        EditRecord(me =>
        {
            for (int task = 1; task <= 3; task++)
            {
                FinishTask(me, task);
            }
            GoldRushRound(me, 1)["finished"] = true;
        });
        OpenGoldRush();
        Assert.True(Field<Button>(Find<UISceneEventGoldRush>(), "_btnBox").interactable);
        Tap("UISceneEventGoldRush._btnBox");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), Taps.Where());
        Assert.Equal(2, GoldRushEventController.instance.GRStatusInfo.currentRound);
        EditRecord(me => Assert.True((bool)GoldRushRound(me, 1)["gotReward"]));
        Assert.NotNull(Find<UIControlGoldRushTaskCell>("400"));
        Assert.False(Field<Button>(Find<UISceneEventGoldRush>(), "_btnBox").interactable);
    }

    // The player at level 3, back at the main menu at that time (UTC), the events hub seen once (tutorial 1004) or not.
    void DailySoloPlayerAt(System.DateTime utc, bool hubSeen = true)
    {
        TutorialProgressRecorder.UpdateProgress(1004, hubSeen);
        LevelUpTo3();
        SetTime(utc);
    }

    static void SetTime(System.DateTime utc)
    {
        TimeManager.instance.Initialize(TimeUtility.UTCToStamp(utc) * 1000);
    }

    static readonly System.DateTime Monday = new System.DateTime(2026, 12, 7, 0, 0, 0, System.DateTimeKind.Utc);

    UISceneEventDailySolo OpenDailySolo()
    {
        Tap("UISceneMainMenu.OnClickDailySolo");
        Assert.True(RunUntil(() => Find<UISceneEventDailySolo>() != null && !IsLoading(), 10f), "no daily solo; " + Taps.Where());
        Run(0.5f);
        return Find<UISceneEventDailySolo>();
    }

    [Fact]
    public void ADailySoloBattleFromTheMainMenuUploadsItsScoreAndShowsTheResult()
    {
        StartNewGuest();
        DailySoloPlayerAt(Monday.AddHours(17), false);
        // The first time the button shows the events hub; from then on the daily solo, Monday's speed run.
        Tap("UISceneMainMenu.OnClickDailySolo");
        Tap("UISceneEvent._btnBack");
        UISceneEventDailySolo screen = OpenDailySolo();
        Assert.Equal("Speed run", Field<Text>(screen, "_txtEventName").text);
        Assert.Equal("-", Field<Text>(screen, "_txtRank").text);

        Tap("UISceneEventDailySolo._btnPlay");
        Assert.True(RunUntil(() => BattleManager.Instance.currentGameModeEntity != null
            && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING, 30f), "no battle; " + Taps.Where());
        Assert.Equal(EBattleType.EVENT_DAILY_SOLO, BattleManager.Instance.battleType);
        Assert.Equal(EGameMode.TIME_CHALLENGE, BattleManager.Instance.gameMode);
        while (Find<UISceneEventDailySolo>() == null && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING)
        {
            CardController cards = BattleManager.Instance.cardController;
            if (cards.cardStateController.CheckIdle() && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
            {
                List<int> bottom = Ids(cards.symbolListB);
                Tap("Symbol@Symbol" + Ids(cards.symbolListA).FirstOrDefault(bottom.Contains) + ".OnPointerDown");
            }
            Run(0.3f);
        }
        Assert.True(RunUntil(() => Find<UISceneEventDailySolo>() != null && !IsLoading(), 60f), "no result; " + Taps.Where());

        int score = BattleManager.Instance.gameResult.gameScoreResult.totalScore;
        Assert.True(score > 0);
        EditRecord(me =>
        {
            Assert.Equal("1", (string)me["Game"]["DailySolo"]["slot"]);
            Assert.Equal(score, (int)me["Game"]["DailySolo"]["score"]);
        });
        string points = string.Format("{0:n0} pts", score);
        Assert.Equal(points, Field<Text>(screen, "_txtScore").text);
        Assert.Equal("You are in the ranking: your reward comes when the event ends", Field<Text>(screen, "_txtResult").text);
        Assert.Equal("1", Field<Text>(screen, "_txtRank").text);
        UIControlDailySoloRewardItem first = Find<UIControlDailySoloRewardItem>("1st!");
        Assert.Equal(points, Field<Text>(first, "_txtScoreToBeat").text);
        Assert.True(Field<Image>(first, "_imgPlayerMark").gameObject.activeSelf);
    }

    [Fact]
    public void ADailySoloBattleThatScoresNothingIsToldItIsNotInTheRanking()
    {
        StartNewGuest();
        DailySoloPlayerAt(Monday.AddHours(17));
        UISceneEventDailySolo screen = OpenDailySolo();
        Tap("UISceneEventDailySolo._btnPlay");
        Assert.True(RunUntil(() => Find<UISceneEventDailySolo>() == null, 30f), "no battle; " + Taps.Where());
        Assert.True(RunUntil(() => Find<UISceneEventDailySolo>() != null && !IsLoading(), 300f), "no result; " + Taps.Where());
        Assert.Equal("You are not in the ranking yet. Try again!", Field<Text>(screen, "_txtResult").text);
    }

    static void PlaceInDailySolo(JsonNode player, string slot, int score)
    {
        player["Game"]["DailySolo"] = new JsonObject { ["slot"] = slot, ["score"] = score };
    }

    [Fact]
    public void AnEndedSlotMailsEachPlayerTheRewardOfTheirRankCollectedOnce()
    {
        StartNewGuest();
        DailySoloPlayerAt(Monday.AddHours(17));
        EditRecord(me =>
        {
            PlaceInDailySolo(me, "1", 300);
            JsonNode rival = JsonNode.Parse("{\"PlayFabId\":\"rival\",\"Game\":{}}");
            PlaceInDailySolo(rival, "1", 500);
            me.Parent["rival"] = rival;
        });
        UISceneEventDailySolo screen = OpenDailySolo();
        Assert.Equal("2", Field<Text>(screen, "_txtRank").text);
        Assert.Null(Find<UIDialogDailySoloReward>());

        // Tuesday's slot ends Monday's: second place, a silver box, which comes opened.
        Tap("UISceneEventDailySolo._btnBack");
        SetTime(Monday.AddDays(1).AddHours(17));
        screen = OpenDailySolo();
        Assert.Equal("-", Field<Text>(screen, "_txtRank").text);
        UIDialogDailySoloReward dialog = Find<UIDialogDailySoloReward>();
        Assert.Equal("2", Field<Text>(dialog, "_txtRank").text);
        Assert.Equal("Speed run", Field<Text>(dialog, "_txtEventName").text);
        int gold = Game.gold;
        Tap("UIDialogDailySoloReward._btnCollect");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), "no box; " + Taps.Where());
        Assert.Equal(UISceneOpenBox.EBoxType.DailySoloEventBox, Find<UISceneOpenBox>().BoxType);
        Assert.Equal(gold + 300, Game.gold);
        Assert.True(RunUntil(() => !IsOpen("UIDialogDailySoloReward"), 5f));
        EditRecord(me =>
        {
            Assert.Null(me["Game"]["DailySolo"]);
            Assert.True((bool)me["Game"]["Mails"].AsObject().Select(m => m.Value).Single(m => (int)m["emailType"] == 8)["picked"]);
            JsonNode rivalMail = me.Parent["rival"]["Game"]["Mails"].AsObject().Single().Value;
            Assert.Equal("{\"RankIndex\":\"1\",\"SoloID\":\"1\"}", (string)rivalMail["content"]);
        });

        Restart();
        SetTime(Monday.AddDays(1).AddHours(17));
        OpenDailySolo();
        Assert.Null(Find<UIDialogDailySoloReward>());
        Assert.Equal(gold + 300, Game.gold);
    }

    [Fact]
    public void TheDailySoloSlotFollowsTheWeekdayFromTheRefreshTimeOn()
    {
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickDailySolo");
        Assert.False(IsOpen("UISceneEventDailySolo"));
        Assert.False(IsOpen("UISceneEvent"));

        DailySoloPlayerAt(Monday.AddHours(15));
        // the days the clock runs through have their login reward taken: none opens over the menu (the server, on today's time, would refuse it)
        Game.loginRewardInfo.nextGetRewardTimestamp = long.MaxValue;
        // Slots turn at 16:00 UTC; the weekend's runs from Saturday's to Monday's.
        var slots = new[] { new { hours = 15.9, slot = 6 }, new { hours = 16.1, slot = 1 }, new { hours = 4 * 24 + 15.9, slot = 4 }, new { hours = 4 * 24 + 16.1, slot = 5 }, new { hours = 5 * 24 + 16.1, slot = 6 }, new { hours = 6 * 24 + 12.0, slot = 6 } };
        foreach (var at in slots)
        {
            SetTime(Monday.AddHours(at.hours));
            UISceneEventDailySolo screen = OpenDailySolo();
            Assert.Equal(at.slot, DailySoloEventController.instance.dailySoloTimeSlot);
            Assert.Equal(at.slot == 6 ? "Weekend" : Monday.AddDays(at.slot - 1).DayOfWeek.ToString(), Field<Text>(screen, "_txtDay").text);
            Tap("UISceneEventDailySolo._btnBack");
        }
    }
}
