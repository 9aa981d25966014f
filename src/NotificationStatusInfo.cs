public class NotificationStatusInfo
{
    public long lastTime;
    public int month;
    public int day;
    public int receivedCount;
}
