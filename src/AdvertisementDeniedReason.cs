// Why an ad placement can't show an ad now.
public enum AdvertisementDeniedReason
{
    NA,
    NOT_READY,
}
