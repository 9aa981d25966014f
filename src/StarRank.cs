// The stars a score earns against a battle's star scores.
public class StarRank
{
    public enum ERankLevel
    {
        NOSTAR = -1,
        ONESTAR = 0,
        TWOSTAR = 1,
        THREESTAR = 2,
    }

    public int oneStarScore;
    public int twoStarScore;
    public int threeStarScore;

    public StarRank(BattleData battleData)
    {
        oneStarScore = battleData.oneStarScore;
        twoStarScore = battleData.twoStarScore;
        threeStarScore = battleData.threeStarScore;
    }

    public ERankLevel GetRankLevel(int score)
    {
        if (score >= threeStarScore)
        {
            return ERankLevel.THREESTAR;
        }
        if (score >= twoStarScore)
        {
            return ERankLevel.TWOSTAR;
        }
        if (score >= oneStarScore)
        {
            return ERankLevel.ONESTAR;
        }
        return ERankLevel.NOSTAR;
    }
}
