/*
 * Wraps a finished game's result for the daily solo event. It copies the base score, rank and
 * counts, and adds the score to beat and the player's previous best, which callers set on the
 * public fields. The properties pick the result-dialog localization key and the best score to
 * show.
 */
using UnityEngine;

public class GameDailySoloResult : GameResult
{
    private const string LOC_DAILYSOLO_WIN    = "LOC_DAILYSOLO_WIN";
    private const string LOC_DAILYSOLO_LOSE   = "LOC_DAILYSOLO_LOSE";
    private const string LOC_EVENT_WIN_2      = "LOC_EVENT_WIN_2";
    private const string LOC_EVENT_LOSE_2     = "LOC_EVENT_LOSE_2";

    public bool hasReachedReward;
    public int scoreToBeat;
    public int yourOwnBestScore;

    /// <summary>
    /// Only the base result is copied; the three event fields keep their defaults until the caller
    /// sets them.
    /// </summary>
    public GameDailySoloResult(GameResult result)
    {
        gameScoreResult = result.gameScoreResult;
        rankLevel       = result.rankLevel;
        itemCount       = result.itemCount;
        combCount       = result.combCount;
    }

    public int GetScoreToBeat 
    {
        get { return scoreToBeat; }
    }

    public string ResultDialogue
    {
        get
        {
            // Strictly greater wins, so an equal score is a loss; e.g. 1200 against 1000 with
            // hasReachedReward false gives LOC_DAILYSOLO_WIN, while true picks the LOC_EVENT keys.
            if (!hasReachedReward)
            {
                return gameScoreResult.totalScore > scoreToBeat ? LOC_DAILYSOLO_WIN : LOC_DAILYSOLO_LOSE;
            }
            else
            {
                if (gameScoreResult.totalScore > scoreToBeat)
                {
                    return LOC_EVENT_WIN_2;
                }
                else
                {
                    return LOC_EVENT_LOSE_2;
                }
            }
        }
    }

    public int GetBestScore
    {
        get 
        {
            // The higher of this game's total and the stored best; on a tie the stored best is
            // returned, which is the same number.
            if (gameScoreResult.totalScore > yourOwnBestScore)
            {
                return gameScoreResult.totalScore;
            }
            else
            {
                return yourOwnBestScore;
            }
        }
    }
}
