public class AdvertisementStatusInfo
{
    public string placementId;
    public long lastShowTime;
    public int currentShowCount;
}
