public class GiftSendInfo
{
    public int count;
    public long lastTime;
}
