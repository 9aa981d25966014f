public class GiftSendRecordInfo
{
    public string userId;
    public int count;
    public long lastTime;
}
