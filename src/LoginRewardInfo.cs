public class LoginRewardInfo
{
    public int dayIndex;
    public long nextGetRewardTimestamp;
}
