using UnityEngine;

// Keeps what the game needs to know about past battles: whether the player has fought the arena (tutorial) duel.
public static class BattleStatusRecorder
{
    private const string ARENA_TUTORIAL_KEY = "ArenaTutorialFinished";

    public static bool isArenaTutorialFinished
    {
        get { return PlayerPrefs.GetInt(ARENA_TUTORIAL_KEY, 0) == 1; }
    }

    public static void OnGameStarted()
    {
        Debugger.Log("battle started: " + BattleManager.Instance.battleType + " " + BattleManager.Instance.battleData);
    }

    public static void OnGameFinished(GameResult gameResult)
    {
        if (BattleManager.Instance.battleType == EBattleType.PVP_DUEL && !isArenaTutorialFinished)
        {
            PlayerPrefs.SetInt(ARENA_TUTORIAL_KEY, 1);
            PlayerPrefs.Save();
        }
    }
}
