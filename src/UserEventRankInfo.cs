public class UserEventRankInfo
{
    public string userId;
    public string nickName;
    public int score;
    public int rank;
}
