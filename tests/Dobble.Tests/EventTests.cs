// Daily missions, events (gold rush), login rewards and the gift screen (issue 10), and the rules they rest on.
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

    [Fact]
    public void TheMissionsDialogListsTheDaysMissions()
    {
        StartNewGuest();
        Tap("UISceneMainMenu.OnClickDailyMission");
        Assert.True(RunUntil(() => Find<UIControlMissionCell>() != null, 5f), Taps.Where());
        UIControlMissionCell[] cells = Object.FindObjectsOfType<UIControlMissionCell>();
        Assert.Equal(Missions.missions.Keys.OrderBy(k => k), cells.Select(c => c.missionStatus.missionID).OrderBy(k => k));
        Assert.Equal(3, cells.Length);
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
        MissionStatus trophies = Missions.missions["DM_win_trophies"];
        Assert.True(trophies.isFinished);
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
        TutorialProgressRecorder.UpdateProgress(5, true);
        StartNewGuest();
        int gold = Game.gold;
        ClaimLoginReward(1);
        Assert.Equal(gold + 100, Game.gold);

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

    [Fact]
    public void AFinishedGoldRushTaskPaysOnceAndTheRoundsBoxOpens()
    {
        StartNewGuest();
        Game.experience = 150;
        UserProfileManager.instance.Save();
        Restart();
        EditRecord(me => FinishTask(me, 1));
        int gold = Game.gold;
        OpenGoldRush();
        Button claim = Field<Button>(Find<UIControlGoldRushTaskCell>("100"), "_btnClaim");
        Assert.False(Field<Button>(Find<UIControlGoldRushTaskCell>("200"), "_btnClaim").interactable);
        Assert.False(Field<Button>(Find<UISceneEventGoldRush>(), "_btnBox").interactable);
        Tap("UIControlGoldRushTaskCell@100._btnClaim");
        Assert.True(RunUntil(() => Game.gold == gold + 100 && !IsLoading(), 5f), Taps.Where());
        Assert.False(claim.interactable);
        Assert.True(Field<RectTransform>(Find<UIControlGoldRushTaskCell>("100"), "_rtfComplete").gameObject.activeSelf);
        EditRecord(me => Assert.True((bool)GoldRushRound(me, 1)["tasks"][0]["gotReward"]));

        EditRecord(me =>
        {
            FinishTask(me, 2);
            FinishTask(me, 3);
            GoldRushRound(me, 1)["finished"] = true;
        });
        Tap("UISceneEventGoldRush._btnBack");
        Tap("UISceneEvent._btnGoldRush");
        Assert.True(RunUntil(() => Field<Button>(Find<UISceneEventGoldRush>(), "_btnBox").interactable, 5f), Taps.Where());
        Tap("UISceneEventGoldRush._btnBox");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 5f), Taps.Where());
        Assert.Equal(2, GoldRushEventController.instance.GRStatusInfo.currentRound);
        EditRecord(me => Assert.True((bool)GoldRushRound(me, 1)["gotReward"]));
        Assert.NotNull(Find<UIControlGoldRushTaskCell>("400"));
    }
}
