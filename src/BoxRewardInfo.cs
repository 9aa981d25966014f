public class BoxRewardInfo
{
    public string boxId;
    public long lastPickTime;
}
