public class AdvertisementCheckStatus
{
    public AdvertisementDeniedReason deniedReason;
    // Seconds until the placement may show an ad again.
    public long nextAvailableLeftTime;
}
