using System.Collections;
using UnityEngine;

// A battle against the clock: limitationTime seconds, good taps add survival time; it ends when the time runs out.
public class DobbleGameModeTimeChallenge : DobbleGameMode
{
    public override void StartGameMode()
    {
        BattleData battleData = BattleManager.Instance.battleData;
        currentGameMode = EGameMode.TIME_CHALLENGE;
        timeCountDowner = gameObject.AddComponent<TimeCountDowner>();
        timeCountDowner.InitTimer(battleData.limitationTime);
        starRank = new StarRank(battleData);
        view = gameObject.AddComponent<ViewGameModeTimeChallenge>();
        GenerateMultiPointEndingGame();
        StartCoroutine(DelayStartGameMode());
    }

    protected override IEnumerator DelayStartGameMode()
    {
        yield return StartCoroutine(BattleStart.Run(this));
        timeCountDowner.StartTimer();
        gameModeState = EGameModeState.PLAYING;
        SurvivalAddEvent();
    }

    private void Update()
    {
        if (gameModeState == EGameModeState.PLAYING && timeCountDowner.LeftTime <= 0f)
        {
            SurvivalDeleteEvent();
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
