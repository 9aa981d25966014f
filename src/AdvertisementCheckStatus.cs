public class AdvertisementCheckStatus
{
    public AdvertisementDeniedReason deniedReason;
}
