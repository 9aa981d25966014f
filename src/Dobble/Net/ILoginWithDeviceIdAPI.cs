namespace Dobble.Net
{
    public class LoginWithDeviceIdParameter : NetParameter
    {
        public string deviceId = string.Empty;
        public string deviceModel = string.Empty;
        public string os = string.Empty;
        public bool createAccount;
        public bool getServerInfo;
    }

    public interface ILoginWithDeviceIdAPI : INetGameAPI<LoginWithDeviceIdParameter, LoginResult, NetError>
    {
    }
}
