// Stands in for PlayFab's SDK settings (the game's custom SDK build): the title id and the device's ids used to sign
// in. The device id is the fake one the game's debug device editor saved (persistentDataPath/fakedeviceinfo), if any.
using System.IO;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = string.Empty;

        public static string DeviceUniqueIdentifier
        {
            get
            {
                string fake = Path.Combine(UnityEngine.Application.persistentDataPath, "fakedeviceinfo");
                string id = File.Exists(fake) ? File.ReadAllText(fake) : string.Empty;
                return id.Length > 0 ? id : RealUniqueIdentifier;
            }
        }

        public static string RealUniqueIdentifier
        {
            get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
