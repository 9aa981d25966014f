namespace Dobble.Net
{
    public class UnlinkFacebookAccountParameter : NetParameter
    {
        public string accessToken = string.Empty;
    }

    public class UnlinkFacebookAccountResult : NetResult
    {
    }

    public interface IUnlinkFacebookAccountAPI : INetGameAPI<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError>
    {
    }
}
