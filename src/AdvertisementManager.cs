using UnityEngine.Advertisements;

// Rewarded video ads through the ads SDK: a placement is ready when the SDK has an ad for it; ShowAd reports
// success when the video was watched to the end, failure otherwise.
public class AdvertisementManager : MonoSingleton<AdvertisementManager>
{
    public Callback<string, object> onShowAdSuccess;
    public Callback<string, object> onShowAdFailed;

    private string _userId = string.Empty;

    public void Initialize(string userId)
    {
        _userId = userId;
    }

    public bool IsAdReady(string placementId, out AdvertisementCheckStatus status)
    {
        status = new AdvertisementCheckStatus();
        status.deniedReason = Advertisement.IsReady(placementId) ? AdvertisementDeniedReason.NA : AdvertisementDeniedReason.NOT_READY;
        return status.deniedReason == AdvertisementDeniedReason.NA;
    }

    public void ShowAd(string placementId, object customArgs = null)
    {
        Debugger.Log(string.Format("show ad {0} for {1}", placementId, _userId));
        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            Callback<string, object> callback = result == ShowResult.Finished ? onShowAdSuccess : onShowAdFailed;
            if (callback != null)
            {
                callback(placementId, customArgs);
            }
        };
        Advertisement.Show(placementId, options);
    }
}
