namespace Dobble.Net
{
    public class AddGenericIdParameter : NetParameter
    {
        public string serviceName = string.Empty;
        public string genericId = string.Empty;
        public string accessToken = string.Empty;
    }

    public class AddGenericIdResult : NetResult
    {
    }

    public interface IAddGenericIdAPI : INetGameAPI<AddGenericIdParameter, AddGenericIdResult, NetError>
    {
    }
}
