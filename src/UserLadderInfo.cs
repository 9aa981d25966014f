public class UserLadderInfo
{
    public string userId;
    public int rank;
    public int duelPoint;
}
