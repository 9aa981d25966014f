using System.Collections;
using UnityEngine;

// A race against the AI: each side has limitationTime seconds on its own clock and earns survival time by its taps;
// it ends when both clocks have run out.
public class DobbleGameModeAiPVP : DobbleGameMode
{
    public TimeCountDowner aiTimeCountDowner { get; private set; }

    public override void StartGameMode()
    {
        BattleData battleData = BattleManager.Instance.battleData;
        currentGameMode = EGameMode.AI_PVP;
        timeCountDowner = gameObject.AddComponent<TimeCountDowner>();
        timeCountDowner.InitTimer(battleData.limitationTime);
        aiTimeCountDowner = gameObject.AddComponent<TimeCountDowner>();
        aiTimeCountDowner.InitTimer(battleData.limitationTime);
        starRank = new StarRank(battleData);
        view = gameObject.AddComponent<ViewGameModeAiPVP>();
        GenerateMultiPointEndingGame();
        StartCoroutine(DelayStartGameMode());
    }

    protected override IEnumerator DelayStartGameMode()
    {
        yield return StartCoroutine(BattleStart.Run(this));
        timeCountDowner.StartTimer();
        aiTimeCountDowner.StartTimer();
        gameModeState = EGameModeState.PLAYING;
        SurvivalAddEvent();
        if (cardController != null && BattleManager.Instance.battleData.survivalIncreaseTimePerSymbol > 0)
        {
            cardController.onAiEliminateSymbolsComplete += OnAiEliminateSymbolsComplete;
        }
    }

    private void OnAiEliminateSymbolsComplete()
    {
        if (BattleManager.Instance.IsInHurrah)
        {
            return;
        }
        CardControllerAiPVP aiCardController = cardController as CardControllerAiPVP;
        int eliminateNum = aiCardController.AiLastEliminatedSymbolNum;
        BattleData battleData = BattleManager.Instance.battleData;
        int cap = GameConfig.GetValue<int>("survial_mode_symbol_cap");
        aiTimeCountDowner.AddIncrementTime(Mathf.RoundToInt(battleData.survivalIncreaseTimePerSymbol * Mathf.Pow(Mathf.Min(cap, eliminateNum), battleData.powFactor)));
        (view as ViewGameModeAiPVP).AiTryToEliminateSymbol(true);
    }

    private void Update()
    {
        if (gameModeState == EGameModeState.PLAYING && timeCountDowner.LeftTime <= 0f && aiTimeCountDowner.LeftTime <= 0f)
        {
            SurvivalDeleteEvent();
            if (cardController != null)
            {
                cardController.onAiEliminateSymbolsComplete -= OnAiEliminateSymbolsComplete;
            }
            FinishGameMode(true);
        }
    }

    public override GameResult GetGameResult(GameResult gameResult)
    {
        GameResult result = base.GetGameResult(gameResult);
        BattleManager.Instance.scoreManager.FillGameResult(result, starRank);
        return result;
    }
}
