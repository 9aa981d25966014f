namespace Dobble.Net
{
    public class UnlinkCustomIdParameter : NetParameter
    {
        public string customId = string.Empty;
        public string accessToken = string.Empty;
    }

    public class UnlinkCustomIdResult : NetResult
    {
    }

    public interface IUnlinkCustomIdAPI : INetGameAPI<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError>
    {
    }
}
