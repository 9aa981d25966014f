using System.Collections;
using UnityEngine;

// A battle of limitationStep good taps; each gives back survivalIncreaseStepPerSymbol steps a symbol. It ends when no step is left.
public class DobbleGameModeStepByStep : DobbleGameMode
{
    public GameStepCounter gameStepCounter { get; private set; }

    public override void StartGameMode()
    {
        BattleData battleData = BattleManager.Instance.battleData;
        currentGameMode = EGameMode.STEP_BY_STEP;
        gameStepCounter = new GameStepCounter(battleData.limitationStep);
        timeCountDowner = gameObject.AddComponent<TimeCountDowner>();
        timeCountDowner.InitTimer(battleData.limitationTime);
        starRank = new StarRank(battleData);
        view = gameObject.AddComponent<ViewGameModeStepByStep>();
        GenerateMultiPointEndingGame();
        StartCoroutine(DelayStartGameMode());
    }

    protected override IEnumerator DelayStartGameMode()
    {
        yield return StartCoroutine(BattleStart.Run(this));
        gameModeState = EGameModeState.PLAYING;
        if (cardController != null)
        {
            cardController.onTryToEliminateSymbol += OnStep;
        }
        else
        {
            EventDispatcher.Instance.RegistEventListener("AddClassicScoreEvent", OnClassicStep);
        }
    }

    private void OnStep(bool isSuccess)
    {
        if (isSuccess)
        {
            UseStep(cardController.eliminateSymbolNum);
        }
    }

    private void OnClassicStep(EventBase eb)
    {
        UseStep(1);
    }

    private void UseStep(int symbolNum)
    {
        gameStepCounter.UseStep(Mathf.RoundToInt(BattleManager.Instance.battleData.survivalIncreaseStepPerSymbol * symbolNum));
        view.TryToEliminateSymbol(true);
    }

    // The last step ends the battle once its symbols are gone.
    private void Update()
    {
        if (gameModeState == EGameModeState.PLAYING && gameStepCounter.leftStep <= 0 && BattleManager.Instance.cardStateController.IsIdle)
        {
            StopCounting();
            FinishGameMode(false);
        }
    }

    private void StopCounting()
    {
        if (cardController != null)
        {
            cardController.onTryToEliminateSymbol -= OnStep;
        }
        EventDispatcher.Instance.RemoveEventListener("AddClassicScoreEvent", OnClassicStep);
    }

    private void OnDestroy()
    {
        StopCounting();
    }

    public override GameResult GetGameResult(GameResult gameResult)
    {
        GameResult result = base.GetGameResult(gameResult);
        BattleManager.Instance.scoreManager.FillGameResult(result, starRank);
        return result;
    }
}
