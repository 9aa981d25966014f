using System.Collections.Generic;

// What a battle ended with: won or not, stars, scores, goals reached and the combos made (combo size -> times).
public class GameResult
{
    public bool isWin;
    public StarRank.ERankLevel rankLevel = StarRank.ERankLevel.NOSTAR;
    public GameScoreResult gameScoreResult = new GameScoreResult();
    public int itemCount;
    public int combCount;
    public int starCount;
    // the player's good taps so far
    public int gameplayEliminationStep;
    public Dictionary<int, int> gameplayComboStorage = new Dictionary<int, int>();

    public GameResult()
    {
    }

    public GameResult(GameResult other)
    {
        if (other == null)
        {
            return;
        }
        isWin = other.isWin;
        rankLevel = other.rankLevel;
        gameScoreResult = other.gameScoreResult;
        itemCount = other.itemCount;
        combCount = other.combCount;
        starCount = other.starCount;
        gameplayEliminationStep = other.gameplayEliminationStep;
        gameplayComboStorage = new Dictionary<int, int>(other.gameplayComboStorage);
    }
}
