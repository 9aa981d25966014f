// The scores a battle ended with: the player's and the AI opponent's.
public class GameScoreResult
{
    public int totalScore;
    public int aiTotalScore;
}
