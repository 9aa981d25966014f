// A row of the MMR leaderboard.
public class UserMMRRankInfo
{
    public int rank;
    public string nickName;
    public int mmr;
}
