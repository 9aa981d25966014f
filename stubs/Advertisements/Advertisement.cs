// Stand-in for Unity Ads (UnityEngine.Advertisements), the SDK under the game's AdvertisementManager:
// no ad is ever ready or shown; Show reports ShowResult.Failed to its callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return false;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[Advertisement] no ad shown for " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}
