public class GiftReceiveInfo
{
    public int count;
    public long lastTime;
}
