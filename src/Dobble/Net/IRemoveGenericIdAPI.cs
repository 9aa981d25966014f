namespace Dobble.Net
{
    public class RemoveGenericIdParameter : NetParameter
    {
        public string serviceName = string.Empty;
        public string genericId = string.Empty;
        public string accessToken = string.Empty;
    }

    public class RemoveGenericIdResult : NetResult
    {
    }

    public interface IRemoveGenericIdAPI : INetGameAPI<RemoveGenericIdParameter, RemoveGenericIdResult, NetError>
    {
    }
}
