// The arena: a match against the AI opponent through the arena page with its keys and star box, a revenge
// from the record page, the battle boxes (the fourth win, a slot's unlock), and the rules the settlement rests
// on (duel points, draws, rewards, the AI's speed, skips).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Dobble.Net;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ArenaTests : GameTest
{
    // A player's record on the server stand-in (the signed-in player's by default).
    JsonNode Record(string playerId = null)
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")));
        return state["Players"][playerId ?? UserProfile.current.account.id];
    }

    static int Stat(JsonNode record, string key)
    {
        JsonNode v = record["Statistics"][key];
        return v == null ? 0 : (int)v;
    }

    static int Gold(JsonNode record)
    {
        return (int)record["VirtualCurrency"]["SC"];
    }

    static string Text(Component owner, string field)
    {
        return ((Text)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner)).text;
    }

    static List<int> Ids(List<GameObject> symbols)
    {
        return symbols.Select(s => s.GetComponent<Symbol>().symbolID).ToList();
    }

    static AiPVPPlayerInfo Rival
    {
        get { return TournamentController.instance.curDefenderAiPlayerInfo; }
    }

    // A new guest who skipped the tutorials (the arena gives it its first dobble).
    void StartPlayer()
    {
        PlayerPrefs.SetInt("isSkipRewardBack", 0);
        StartNewGuest();
    }

    // The main menu's Duel; the first visit gives the level's reward box, then the arena shows an opponent.
    void OpenArena()
    {
        Tap("UISceneMainMenu.OnClickDuel");
        if (UserProfile.current.gameInfo.level > UserProfile.current.gameInfo.levelRewardRecord)
        {
            Tap("UIDialogPlayerLevelup._btnOpen");
            Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 10f), "no level-up box; " + Taps.Where());
            Run(5);
            Tap("UISceneOpenBox.OnOKBtnClick");
        }
        Assert.True(RunUntil(() => Find<UILayoutPVPMainPage>() != null && TournamentController.isFinishGetAIInfo && TournamentController.isFinishGetPVPBattleResult), "no opponent; " + Taps.Where());
    }

    void WaitForMatch()
    {
        Assert.True(RunUntil(() => BattleManager.Instance.currentGameModeEntity != null
            && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING, 30f), "no match; " + Taps.Where());
    }

    // The fight, then (when play) the player taps the symbol its cards share whenever they are still; to the result
    // dialog and the upload.
    UIDialogDuelResult Fight(string tap, bool play = true)
    {
        Tap(tap);
        WaitForMatch();
        while (play && BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING)
        {
            // a combo match's cards, or a classic match's
            CardController cards = BattleManager.Instance.cardController;
            CardControllerClassic classic = BattleManager.Instance.cardControllerClassic;
            CardStateController state = cards != null ? cards.cardStateController : classic.cardStateController;
            if (state.CheckIdle() && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
            {
                List<int> bottom = Ids(cards != null ? cards.symbolListB : classic.cardList[1].GetComponent<Card>().symbolList);
                Tap("Symbol@Symbol" + Ids(cards != null ? cards.symbolListA : classic.cardList[0].GetComponent<Card>().symbolList).First(bottom.Contains) + ".OnPointerDown");
            }
            Run(0.3f);
        }
        Assert.True(RunUntil(() => Find<UIDialogDuelResult>() != null, 120f), "no result; " + Taps.Where());
        Assert.True(RunUntil(() => TournamentController.isFinishUpLoadBattleResult && TournamentController.isFinishGetPVPBattleResult, 10f), "not uploaded");
        return Find<UIDialogDuelResult>();
    }

    void BackToArena()
    {
        Assert.True(RunUntil(() => Find<UILayoutPVPMainPage>() != null && TournamentController.isFinishGetAIInfo, 30f), "not back in the arena; " + Taps.Where());
    }

    // A dobble or power that the boxes brought is announced over the page: the player closes its dialogs first.
    void CloseUnlocked()
    {
        while (RunUntil(() => Find<UIDialogNewUnlocked>() != null, 2f))
        {
            Tap("UIDialogNewUnlocked.btnOk");
            if (RunUntil(() => Find<UIDialogPreview>() != null, 1f))
            {
                Tap("UIDialogPreview._btnGotIt");
            }
        }
    }

    [Fact]
    public void AMatchAgainstTheAiIsSettledShownSavedAndItsKeysAndStarsOpenBoxes()
    {
        // a deal whose matches make combos of three, which win keys
        Random.InitState(12345);
        StartPlayer();
        OpenArena();
        AiPVPPlayerInfo rival = Rival;
        Assert.Equal(rival.nickName, Text(Find<UIControlPVPPlayerInfo>(), "_txtName"));

        UIDialogDuelResult result = Fight("UILayoutPVPMainPage._btnFight");
        List<RectTransform> rewards = (List<RectTransform>)typeof(UIDialogDuelResult).GetField("_rtfRewardList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(result);
        Assert.True(RunUntil(() => rewards[1].gameObject.activeSelf, 10f), "the won battle box is not shown");

        int aiScore = UIManagerForBattle.Instance.uiGamePlayControl.uiPanelAiPVP.OpponentScore;
        Assert.True(aiScore > 0, "the AI never scored");
        JsonNode me = Record();
        JsonNode attack = me["Game"]["Arena"]["attacks"]["0"];
        Assert.Equal(rival.userId, (string)attack["defender"]["playerId"]);
        Assert.Equal(aiScore, (int)attack["defender"]["score"]);
        int duelPoints = (int)attack["rewards"]["DuelPoint"];
        Assert.Equal(duelPoints, int.Parse(Text(result, "_txtDuelPointReward")));
        Assert.Equal((int)attack["rewards"]["SC"], int.Parse(Text(result, "_txtGoldReward")));
        Assert.Equal(duelPoints, Stat(me, "DuelPoint"));
        Assert.Equal(Stat(me, "DuelPoint"), UserProfile.current.gameInfo.duelpoint);
        Assert.Equal(Stat(me, "DobbleStar"), UserProfile.current.gameInfo.pvpStar);
        Assert.Equal(Gold(me), UserProfile.current.gameInfo.gold);

        // Combos of three won keys: each opens one of the nine boxes; what they hold reaches the server.
        int keys = TournamentController.instance.curKeyEarn;
        Assert.True(keys > 0, "no key won");
        Tap("UIDialogDuelResult._btnOk");
        if (Find<UIDialogRateMe>() != null)
        {
            Tap("UIDialogRateMe._btnLater");
            Tap("UIDialogDuelResult._btnOk");
        }
        Assert.True(RunUntil(() => Find<UIDialogBoxOpening>() != null, 5f), "no key boxes; " + Taps.Where());
        for (int i = 0; i < keys; i++)
        {
            Tap("UIDialogBoxOpening.OnClickBox " + i);
        }
        List<ItemInfo> won = new List<ItemInfo>(RewardSystemController.instance.rewardItems);
        Assert.Equal(keys, won.Count);
        Assert.True(RunUntil(() => RewardSystemController.instance.rewardItems.Count == 0, 5f));
        Run(1);
        int gold = Gold(me) + won.Where(i => i.id == "SC").Sum(i => i.count);
        Assert.Equal(gold, Gold(Record()));
        Tap("UIDialogBoxOpening._btnOK");
        BackToArena();
        CloseUnlocked();

        // The match's stars fill the star box: it opens, spends them and brings its contents.
        Assert.Equal(3, UserProfile.current.gameInfo.pvpStar);
        Tap("UIControlTournamentBox._btnOpenState");
        Assert.True(RunUntil(() => Find<UISceneOpenBox>() != null, 10f), "the star box did not open; " + Taps.Where());
        JsonNode after = Record();
        Assert.Equal(0, Stat(after, "DobbleStar"));
        Assert.Equal(1, (int)after["Game"]["Arena"]["starBox"]["box_num"]);
        Assert.True(Gold(after) > gold);
        Assert.Equal(0, UserProfile.current.gameInfo.pvpStar);
    }

    // Classic, picked from the page's mode list: the player's dobbles sit out (the loading shows none), and the match
    // settles as a combo match.
    [Fact]
    public void AClassicMatchPickedFromTheModeListPlaysToItsResult()
    {
        StartPlayer();
        OpenArena();
        Run(2);
        Tap("UILayoutPVPMainPage._dropdownSelectMode 1");
        UIDialogDuelResult result = Fight("UILayoutPVPMainPage._btnFight");

        JsonNode attack = Record()["Game"]["Arena"]["attacks"]["0"];
        Assert.Equal("5201", (string)attack["modeId"]);
        Assert.True((int)attack["attacker"]["score"] > 0, "the player never scored");
        Assert.Equal((int)attack["attacker"]["score"], int.Parse(Text(result, "_txtPlayerScore")));
        Assert.Equal((int)attack["rewards"]["DuelPoint"], int.Parse(Text(result, "_txtDuelPointReward")));
        Assert.NotNull(Record()["Game"]["Arena"]["battleBoxes"]["1"]);
    }

    // With a dobble of the level tricks unlock at, the player matches until a trick symbol comes on the shared card.
    [Fact]
    public void ATrickSymbolStaysOnTheSharedCardForItsDurationAndATapCollectsIt()
    {
        StartPlayer();
        DobbleTests.Equip("Dobble_2", null, 3);
        OpenArena();
        Tap("UILayoutPVPMainPage._btnFight");
        WaitForMatch();
        CardController cards = BattleManager.Instance.cardController;
        for (int i = 0; i < 100 && !Ids(cards.symbolListB).Contains(TrickManagerPVP.TRICK_SYMBOL_ID); i++)
        {
            if (cards.cardStateController.CheckIdle() && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
            {
                Tap("Symbol@Symbol" + Ids(cards.symbolListA).First(Ids(cards.symbolListB).Contains) + ".OnPointerDown");
            }
            Run(0.3f);
        }
        Assert.True(Ids(cards.symbolListB).Contains(TrickManagerPVP.TRICK_SYMBOL_ID), "no trick symbol came");

        // the arena's battle data keeps it there 5 s
        Run(4f);
        Assert.Contains(TrickManagerPVP.TRICK_SYMBOL_ID, Ids(cards.symbolListB));
        Tap("Symbol@Symbol" + TrickManagerPVP.TRICK_SYMBOL_ID + ".OnPointerDown");
        Assert.Equal(1, BattleManager.Instance.trickManagerPVP.CollectTrickSymbolNum);
        Assert.DoesNotContain(TrickManagerPVP.TRICK_SYMBOL_ID, Ids(cards.symbolListB));
    }

    [Fact]
    public void ARestartAfterAWonMatchKeepsItsExperienceAndGold()
    {
        StartPlayer();
        OpenArena();
        int gold = Gold(Record());
        Fight("UILayoutPVPMainPage._btnFight");
        Assert.Equal(LocalizationManager.Get("LOC_VICTORY"), Text(Find<UIDialogDuelResult>(), "_txtResultTitle"));

        Restart();
        Assert.Equal(20, UserProfile.current.gameInfo.experience);
        Assert.Equal(gold + 50, UserProfile.current.gameInfo.gold);
        Assert.Equal(20, Stat(Record(), "Experience"));
        Assert.Equal(gold + 50, Gold(Record()));
    }

    [Fact]
    public void ARevengeFromTheRecordPageFightsTheAttackerAgain()
    {
        StartPlayer();
        string me = UserProfile.current.account.id;

        // Another player, on its own device, attacks this one and wins; the server keeps it as this one's defense.
        var rivalLogin = Send<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, LoginResult>(new LoginWithCustomIdParameter { customId = "rival-device", createAccount = true });
        string rivalId = rivalLogin.accountInfo.userId;
        AiPVPPlayerInfo defender = Send<IAiPVPGetAiInfoAPI, AiPVPGetAiInfoParameter, AiPVPGetAiInfoResult>(new AiPVPGetAiInfoParameter { userId = me }).playerInfo;
        defender.score = 100;
        var attack = new AiPVPUploadBattleResultParameter
        {
            battleType = ChallengeType.NomarlBattle, trackGameInfo = new TrackCollectionInfo(), defenderAiInfo = new AiBattleInfo(),
            attackerInfo = new AiPVPPlayerInfo { userId = rivalId, nickName = "Rival", icon = string.Empty, level = 1, score = 300 }, defenderInfo = defender,
            modeId = "5101", themeId = "1",
            playerReward = new List<ItemInfo> { new ItemInfo { id = "DuelPoint", count = 29 } },
            opponentReward = new List<ItemInfo> { new ItemInfo { id = "DuelPoint", count = -3 } },
        };
        Send<IAiPVPUploadBattleResultAPI, AiPVPUploadBattleResultParameter, AiPVPUploadBattleResultResult>(attack);
        Restart();

        OpenArena();
        Tap("UILayoutPVPMainPage._btnRecord");
        Assert.True(RunUntil(() => Find<UIControlTournamentBattleCell>() != null, 5f), "no defense record; " + Taps.Where());
        UIControlTournamentBattleCell cell = Find<UIControlTournamentBattleCell>();
        Assert.Equal(rivalId, cell.pvpBattleResultInfo.attackerInfo.userId);
        ((IPointerClickHandler)cell).OnPointerClick(new PointerEventData(null));

        UIDialogDuelResult result = Fight("UIControlTournamentBattleCell._btnFight");

        JsonNode revenge = Record(me)["Game"]["Arena"]["attacks"]["0"];
        Assert.Equal("Defend", (string)revenge["battleType"]);
        Assert.Equal(rivalId, (string)revenge["defender"]["playerId"]);
        Assert.Equal(ChallengeType.Defend, TournamentController.instance.challengeType);
        // The defender loses what the dialog shows, settled from the duel points the revenge uploaded (the record's 0).
        int lost = int.Parse(Text(result, "_txtRivalDPReward"));
        Assert.Equal(lost, (int)Record(rivalId)["Game"]["Arena"]["defenses"]["0"]["rewards"]["DuelPoint"]);
        Assert.Equal(29 + lost, Stat(Record(rivalId), "DuelPoint"));
    }

    [Fact]
    public void TheFourthWinBringsTheBoxTheLoopStartsFromAndItsResultDialogCloses()
    {
        StartPlayer();
        OpenArena();
        Fight("UILayoutPVPMainPage._btnFight");
        for (int i = 0; i < 3; i++)
        {
            Fight("UIDialogDuelResult._btnRematch");
        }

        // Three battle boxes, then the loop: the fourth slot holds the box the game's data loops from.
        Assert.Equal(GameConfig.GetValue<int>("arena_battle_box_loop_from"), (int)Record()["Game"]["Arena"]["battleBoxes"]["4"]["boxIndex"]);
        Tap("UIDialogDuelResult._btnOk");
        Assert.True(RunUntil(() => Find<UIDialogDuelResult>() == null, 5f), "the result dialog stays; " + Taps.Where());
    }

    [Fact]
    public void ALockedBattleBoxIsUnlockedFromItsSlotsDialog()
    {
        StartPlayer();
        OpenArena();
        Fight("UILayoutPVPMainPage._btnFight");
        Restart();
        OpenArena();
        JsonNode earned = Record()["Game"]["Arena"]["battleBoxes"]["1"];
        Assert.False((bool)earned["isOpenning"]);

        Tap("UIControlEarnBoxCell@Slot1.OnClickBox");
        Tap("UIDialogArenaEarnBoxInfo._btnUnlock");
        Assert.True(RunUntil(() => (bool)Record()["Game"]["Arena"]["battleBoxes"]["1"]["isOpenning"], 5f), "not unlocked; " + Taps.Where());
        // Its time starts: the box's own.
        float minutes = ((long)Record()["Game"]["Arena"]["battleBoxes"]["1"]["openTime"] - Engine.now) / 60000f;
        float cd = PVPDataManager.instance.GetArenaBattleBoxTemplate((int)earned["boxIndex"]).cd;
        Assert.InRange(minutes, cd - 1, cd);
    }

    [Fact]
    public void TheResultDialogsRematchFightsAgainThenShowsTheRecordPage()
    {
        StartPlayer();
        OpenArena();
        Fight("UILayoutPVPMainPage._btnFight", false);

        Fight("UIDialogDuelResult._btnRematch", false);
        Assert.Equal("Defend", (string)Record()["Game"]["Arena"]["attacks"]["1"]["battleType"]);
        Tap("UIDialogDuelResult._btnOk");
        Assert.True(RunUntil(() => Find<UILayoutPVPRecordPage>() != null, 30f), "no arena page after the rematch; " + Taps.Where());
    }

    [Fact]
    public void TheLevelTwoTutorialPlayedOnOpensTheKeyNoticeWhoseGemsComeOnce()
    {
        StartPlayer();
        OpenArena();
        UserProfile.current.gameInfo.experience = 50; // level 2
        UserProfileManager.instance.Save();
        Restart();
        OpenArena();
        Assert.True(RunUntil(() => TutorialManager.instance.IsInTutorial, 5f), "no tutorial; " + Taps.Where());
        Assert.Equal(LocalizationManager.Get("LOC_TUTORIAL_12_LEVEL"), Text(TutorialManager.instance, "_txtContent"));
        Fight("UILayoutPVPMainPage._btnFight", false);
        Tap("UIDialogDuelResult._btnOk");
        Assert.True(RunUntil(() => TutorialProgressRecorder.IsTutorialCompleted(12), 30f), "tutorial 12 not completed; " + Taps.Where());

        // Tutorials 9 (done for a new guest) and 12 done: the next visit brings the key notice and its gems, once.
        Tap("UILayoutPVPMainPage.OnClickReturn");
        OpenArena();
        int gems = UserProfile.current.gameInfo.gem;
        Tap("UIDialogPVPMessage._btnYes");
        Tap("UIDialogGetReward._btnClose");
        Assert.True(RunUntil(() => UserProfile.current.gameInfo.gem == gems + 100, 5f), "no notice gems; " + Taps.Where());
        Assert.True((bool)Record()["Game"]["Arena"]["keyTutorial"]);
        foreach (string tap in new[] { "OnPointerClick", "OnPointerClick", "OnPointerClick", "_btnClose" })
        {
            Tap("UIDialogKeyRewardHelp." + tap);
        }

        Tap("UILayoutPVPMainPage.OnClickReturn");
        OpenArena();
        Run(1);
        Assert.Null(Find<UIDialogPVPMessage>());
        Restart();
        OpenArena();
        Run(1);
        Assert.Null(Find<UIDialogPVPMessage>());
        Assert.Equal(gems + 100, UserProfile.current.gameInfo.gem);
    }

    R Send<I, P, R>(P param) where I : INetGameAPI<P, R, NetError> where P : NetParameter where R : NetResult
    {
        var call = NetworkManager.instance.SendMessage<I, P, R>(param);
        Assert.True(RunUntil(() => call.finished, 5f), typeof(I).Name + " did not finish");
        Assert.False(call.hasError, typeof(I).Name + " failed");
        return call.result;
    }

    [Fact]
    public void ADrawOnScoresGoesToTheHigherDuelPointsInTheSettlementTheDialogAndTheDefendersRecord()
    {
        StartPlayer();
        OpenArena();
        Rival.duelPoint = 200;
        string rival = Rival.userId;
        Tap("UILayoutPVPMainPage._btnFight");
        WaitForMatch();
        BattleManager.Instance.AiStop = true;
        UIDialogDuelResult result = Fight("wait 0", false);

        Assert.Equal(0, UIManagerForBattle.Instance.uiGamePlayControl.uiPanelAiPVP.OpponentScore);
        JsonNode rewards = Record()["Game"]["Arena"]["attacks"]["0"]["rewards"];
        Assert.Equal(PVPFomula.GetArenaDuelPointReward(0, 200, UIDialogDuelResult.EResult.Lose), (int)rewards["DuelPoint"]);
        Assert.Equal(PVPFomula.GetArenaGoldReward(1, UIDialogDuelResult.EResult.Lose), (int)rewards["SC"]);
        Assert.Equal(LocalizationManager.Get("LOC_DEFEAT"), Text(result, "_txtResultTitle"));
        // The defender (new, 0 duel points on the server) gains what the dialog shows, on its record and its defense.
        Assert.Equal("+5", Text(result, "_txtRivalDPReward"));
        Assert.Equal(5, Stat(Record(rival), "DuelPoint"));
        Assert.Equal(5, (int)Record(rival)["Game"]["Arena"]["defenses"]["0"]["rewards"]["DuelPoint"]);
    }

    [Fact]
    public void DuelPointsFollowTheEloFormulaWithTheArenaOneAndDefenderRules()
    {
        GameConfig.LoadXml();
        PVPDataManager.instance.LoadXml();
        UIDialogDuelResult.EResult win = UIDialogDuelResult.EResult.Win, lose = UIDialogDuelResult.EResult.Lose, draw = UIDialogDuelResult.EResult.Draw;

        Assert.Equal(29, PVPFomula.GetArenaDuelPointReward(400, 400, win));
        Assert.Equal(-29, PVPFomula.GetArenaDuelPointReward(400, 400, lose));
        Assert.Equal(0, PVPFomula.GetArenaDuelPointReward(400, 400, draw));
        // The favourite wins less and loses more; the gap counts up to 100 points.
        Assert.Equal(21, PVPFomula.GetArenaDuelPointReward(1000, 0, win));
        Assert.Equal(PVPFomula.GetArenaDuelPointReward(1000, 900, win), PVPFomula.GetArenaDuelPointReward(1000, 0, win));
        Assert.Equal(37, PVPFomula.GetArenaDuelPointReward(400, 500, win));
        // A loser in the first arena loses a fixed few; a defender gains or loses its arena's cap.
        Assert.Equal(-5, PVPFomula.GetArenaDuelPointReward(100, 100, lose));
        Assert.Equal(-3, PVPFomula.GetArenaDuelPointReward(100, 100, lose, false));
        Assert.Equal(5, PVPFomula.GetArenaDuelPointReward(100, 100, win, false));

        Assert.Equal(50, PVPFomula.GetArenaGoldReward(1, win));
        Assert.Equal(50, PVPFomula.GetArenaGoldReward(1, draw));
        Assert.Equal(15, PVPFomula.GetArenaGoldReward(2, lose));
        Assert.Equal(new[] { 20, 5, 10 }, new[] { win, lose, draw }.Select(r => PVPFomula.GetArenaEXPReward(r)));
    }

    [Fact]
    public void TheAiSpeedStaysWithinItsArenasBoundsAndQuickensWithDuelPointsAndLevel()
    {
        StartPlayer();
        OpenArena();
        Tap("UILayoutPVPMainPage._btnFight");
        WaitForMatch();
        AIController ai = BattleManager.Instance.aiController;
        // A new rival (0 duel points, level 1) plays at the first arena's slowest: Tmax_Arena1 seconds a card.
        Assert.Equal(5f, ai.time_alpha, 3);

        float Alpha(int duelPoint, int level)
        {
            ai.InitAiBattleInfo(new AiBattleInfo(), null, new AiPVPPlayerInfo { duelPoint = duelPoint, level = level });
            return ai.time_alpha;
        }
        float[] arenaOne = { Alpha(0, 1), Alpha(150, 1), Alpha(299, 1) };
        Assert.True(arenaOne[0] > arenaOne[1] && arenaOne[1] > arenaOne[2]);
        Assert.InRange(arenaOne[2], 2 * 4.5f - 5f, 5f);
        Assert.InRange(Alpha(5000, 1), 1.9f, 2.5f);
        Assert.True(Alpha(150, 6) < arenaOne[1]);
        Assert.Equal(0.3f * ai.time_alpha, ai.time_cover, 3);
    }

    [Fact]
    public void SkippingAnOpponentCostsMoreGoldEachTimeAndBringsAnother()
    {
        StartPlayer();
        OpenArena();
        UILayoutPVPMainPage page = Find<UILayoutPVPMainPage>();
        string first = Rival.userId;
        int gold = Gold(Record());
        Assert.Equal("20", Text(page, "_txtSkipCost"));

        Tap("UILayoutPVPMainPage._btnSkip");
        Assert.True(RunUntil(() => TournamentController.isFinishGetAIInfo && Rival.userId != first, 5f), "no other opponent");
        Assert.Equal(gold - 20, Gold(Record()));
        Assert.Equal(gold - 20, UserProfile.current.gameInfo.gold);
        Assert.Equal("50", Text(page, "_txtSkipCost"));

        Tap("UILayoutPVPMainPage._btnSkip");
        Assert.True(RunUntil(() => TournamentController.isFinishGetAIInfo && Gold(Record()) == gold - 70, 5f), "the second skip did not cost 50");
        Assert.Equal(2, Stat(Record(), "SkippedPlayerCount"));
        Assert.Equal("100", Text(page, "_txtSkipCost"));
    }
}
