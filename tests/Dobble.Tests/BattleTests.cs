// The battle: battles started as the level page starts them (BattleManager.StartGame on a level's BattleData),
// played by tapping symbols through their handler, and the rules they rest on: the shared symbol, combo scores,
// wrong taps, the end by time and by steps, the AI opponent and classic cards.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    GameResult finished;

    // A level of the first chapter (1: time, 2: steps, 3: AI), started from the main menu as the level page starts it.
    BattleData StartBattle(int level, System.Action<BattleData> change = null)
    {
        StartNewGuest();
        BattleData data = PVEDataManager.instance.chapterList[0][level - 1];
        data.intro = null;
        data.outro = null;
        if (change != null)
        {
            change(data);
        }
        BattleManager.Instance.battleData = data;
        BattleManager.Instance.onGameFinished += result => finished = result;
        MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
        MonoSingleton<DobbleInBattle>.instance.SetBossInBattle(data);
        GameManager.instance.battleSession.SetActive(true);
        EGameMode mode = data.limitationTime > 0 ? (data.aiPveSimDuelpoint > 0 ? EGameMode.AI_PVP : EGameMode.TIME_CHALLENGE) : EGameMode.STEP_BY_STEP;
        BattleManager.Instance.StartGame(mode, EBattleType.PVE_MISSION);
        Assert.True(RunUntil(() => BattleManager.Instance.currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING, 20f), "the battle did not start");
        WaitForCards();
        return data;
    }

    void WaitForCards()
    {
        Assert.True(RunUntil(() => finished != null || (BattleManager.Instance.cardStateController.CheckIdle()
            && GlobleStateController.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT), 10f), "the cards did not settle");
    }

    static CardController Cards
    {
        get { return BattleManager.Instance.cardController; }
    }

    static List<int> Ids(List<GameObject> symbols)
    {
        return symbols.Select(s => s.GetComponent<Symbol>().symbolID).ToList();
    }

    static List<int> SharedIds()
    {
        List<int> bottom = Ids(Cards.symbolListB);
        return Ids(Cards.symbolListA).Where(bottom.Contains).Distinct().ToList();
    }

    // The player taps the symbol object of that id, as the event system would.
    void TapSymbol(int id)
    {
        Tap("Symbol@Symbol" + id + ".OnPointerDown");
    }

    static int Score
    {
        get { return BattleManager.Instance.scoreManager.GetTotalScore(); }
    }

    // The score of a combo of n symbols by the level's rule: sum of base + i * increase.
    static int ComboScore(BattleData data, int n)
    {
        return Enumerable.Range(0, n).Sum(i => data.scoreParaBase + i * data.scoreParaIncrease);
    }

    [Fact]
    public void AShortTimedBattleScoresTheSharedSymbolsAndEndsWithTheResult()
    {
        BattleData data = StartBattle(1, d => { d.limitationTime = 20; d.percentHave2Matchable = 0; });
        int expected = 0;
        while (finished == null && BattleManager.Instance.currentGameModeEntity.timeCountDowner.LeftTime > 3f)
        {
            List<int> shared = SharedIds();
            Assert.Single(shared);
            int n = Cards.symbolListA.Concat(Cards.symbolListB).Count(s => s.GetComponent<Symbol>().symbolID == shared[0]);
            TapSymbol(shared[0]);
            expected += ComboScore(data, n);
            Assert.Equal(expected, Score);
            WaitForCards();
        }
        Assert.True(expected >= data.oneStarScore, "too few taps: " + expected);

        Assert.True(RunUntil(() => finished != null, 30f), "the battle did not end");
        Assert.Equal(expected, finished.gameScoreResult.totalScore);
        Assert.True(finished.isWin);
        Assert.Equal(data.GetStar(expected), (int)finished.rankLevel + 1);
        Assert.True(RunUntil(() => IsOpen("UIDialogPVEWinNew"), 30f), "no result dialog; " + Taps.Where());
        Assert.True(UserProfile.current.gameInfo.pveProgressInfos[data.missionId].starRecord >= 1);
    }

    [Fact]
    public void EveryNewPairOfClassicCardsSharesExactlyOneSymbol()
    {
        BattleData data = StartBattle(1, d => { d.isClassic = true; d.classicScore = 30; d.limitationTime = 30; });
        CardControllerClassic cards = BattleManager.Instance.cardControllerClassic;
        for (int i = 0; i < 5; i++)
        {
            List<int> top = Ids(cards.cardList[0].GetComponent<Card>().symbolList);
            List<int> bottom = Ids(cards.cardList[1].GetComponent<Card>().symbolList);
            List<int> shared = top.Intersect(bottom).ToList();
            Assert.Single(shared);
            Assert.Equal(top.Count, top.Distinct().Count());
            TapSymbol(shared[0]);
            Assert.Equal(30 * (i + 1), Score);
            WaitForCards();
        }
    }

    [Fact]
    public void AComboTakesEveryCopyAndScoresMoreForEachSymbol()
    {
        CardController.symbolListForTopCard = new List<int> { 7, 7, 7, 1, 2, 3, 4, 5 };
        CardController.symbolListForBottomCard = new List<int> { 7, 11, 12, 13, 14, 15, 16, 17 };
        BattleData data = StartBattle(1);

        TapSymbol(7);
        Assert.Equal(ComboScore(data, 4), Score);
        Assert.Equal(1, BattleManager.Instance.scoreManager.gameplayComboStorage[4]);
        WaitForCards();
        Assert.DoesNotContain(7, Ids(Cards.symbolListA));
        Assert.Equal(8, Cards.symbolListA.Count);
        Assert.Equal(8, Cards.symbolListB.Count);
        Assert.Equal(1, BattleManager.Instance.trackCollectionInfo.playerCombosCount_04);
    }

    [Fact]
    public void AWrongTapScoresNothingAndLocksTheCardsForAWhile()
    {
        StartBattle(1, d => d.percentHave2Matchable = 0);
        int shared = SharedIds()[0];
        int wrong = Ids(Cards.symbolListA).First(id => id != shared);

        TapSymbol(wrong);
        Assert.Equal(0, Score);
        Assert.Equal(GlobleStateController.GameStates.DISABLE_INPUT, GlobleStateController.instance.currentState);
        Assert.Contains(Cards.symbolListA, s => s.GetComponent<Symbol>().SymbolState == Symbol.ESymbolState.WRONGCLICKED);
        TapSymbol(shared);
        Assert.Equal(0, Score);

        Run(1.1f);
        Assert.Equal(GlobleStateController.GameStates.ENABLE_INPUT, GlobleStateController.instance.currentState);
        TapSymbol(shared);
        Assert.True(Score > 0);
    }

    [Fact]
    public void ATimedBattleEndsWhenTheTimeRunsOut()
    {
        BattleData data = StartBattle(1, d => d.limitationTime = 3);
        Assert.True(RunUntil(() => finished != null, 20f));
        Assert.False(finished.isWin);
        Assert.Equal(StarRank.ERankLevel.NOSTAR, finished.rankLevel);
        Assert.Equal(0, finished.gameScoreResult.totalScore);
        Assert.True(RunUntil(() => IsOpen("UIDialogPVELoseNew"), 30f), "no result dialog; " + Taps.Where());
    }

    [Fact]
    public void AStepBattleEndsAfterItsLastStep()
    {
        StartBattle(2, d => d.limitationStep = 2);
        DobbleGameModeStepByStep mode = (DobbleGameModeStepByStep)BattleManager.Instance.currentGameModeEntity;
        TapSymbol(SharedIds()[0]);
        Assert.Equal(1, mode.gameStepCounter.leftStep);
        WaitForCards();
        Assert.Null(finished);
        TapSymbol(SharedIds()[0]);
        Assert.True(RunUntil(() => finished != null, 20f), "the battle did not end");
        Assert.Equal(Score, finished.gameScoreResult.totalScore);
    }

    [Fact]
    public void TheAiOpponentScoresOnThePublicCardUntilBothClocksRunOut()
    {
        StartBattle(3, d => d.limitationTime = 15);
        CardControllerAiPVP_2 cards = (CardControllerAiPVP_2)Cards;
        Assert.NotNull(cards.cardOpponent);
        while (finished == null && BattleManager.Instance.currentGameModeEntity.timeCountDowner.LeftTime > 2f)
        {
            List<int> shared = SharedIds();
            Assert.NotEmpty(shared);
            TapSymbol(shared[0]);
            WaitForCards();
        }
        Assert.True(RunUntil(() => finished != null, 30f), "the battle did not end");
        Assert.True(finished.gameScoreResult.totalScore > 0);
        Assert.True(finished.gameScoreResult.aiTotalScore > 0, "the AI scored nothing");
        Assert.Equal(finished.gameScoreResult.totalScore >= finished.gameScoreResult.aiTotalScore, finished.isWin);
    }
    [Fact]
    public void FuryChargedByEliminationsScoresMoreUntilItsTimeIsSpent()
    {
        BattleData data = StartBattle(1, d =>
        {
            d.percentHave2Matchable = 0;
            d.furyType = "FURY_SCORE";
            d.furyChargePerSymbol = 1;
            d.furyChargeTarget = 4;
            d.furyNormalSpeed = 0;
            d.furyFurySpeed = 1.5f;
            d.furySoreFactor = 2;
        });
        FuryModeController fury = BattleManager.Instance.furyModeController;
        int combos = 0;
        while (fury.FuryState == EFuryState.FURY_CHARGING)
        {
            TapSymbol(SharedIds()[0]);
            WaitForCards();
            Assert.True(++combos < 5, "fury did not start");
        }
        Assert.Equal(EFuryState.FURY_FURYING, fury.FuryState);

        int furyCombos = 0;
        while (fury.FuryState == EFuryState.FURY_FURYING)
        {
            int before = Score;
            int shared = SharedIds()[0];
            int n = Cards.symbolListA.Concat(Cards.symbolListB).Count(s => s.GetComponent<Symbol>().symbolID == shared);
            TapSymbol(shared);
            Assert.Equal(2 * ComboScore(data, n), Score - before);
            WaitForCards();
            Run(0.1f);
            Assert.True(++furyCombos < 5, "fury did not end");
        }
        Assert.Equal(EFuryState.FURY_CHARGING, fury.FuryState);
    }
    [Fact]
    public void TheLastPushAutoMatchesUntilTheRefreshesRunOut()
    {
        StartBattle(1, d => { d.limitationTime = 2; d.hasLastHurrah = true; d.refreshNumber = 2; });
        Assert.True(RunUntil(() => finished != null, 30f), "the battle did not end");
        Assert.False(BattleManager.Instance.IsInHurrah);
        Assert.Equal(3, BattleManager.Instance.scoreManager.gameplayComboStorage.Values.Sum());
        Assert.Equal(Score, finished.gameScoreResult.totalScore);
        Assert.Equal(1f, Time.timeScale);
    }
}
