// Stands in for PlayFab's SDK settings: the title id and the device's ids used to sign in.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = string.Empty;

        public static string DeviceUniqueIdentifier
        {
            get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
        }

        public static string RealUniqueIdentifier
        {
            get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
