using System;

public class AdvertisementConfigInfo
{
    public string placementId;
    public int maxShowCount;
    public int minShowInterval;
    public TimeSpan refreshTime;
}
