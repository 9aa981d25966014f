namespace Dobble.Net
{
    public class LinkCustomIdParameter : NetParameter
    {
        public string customId = string.Empty;
    }

    public class LinkCustomIdResult : NetResult
    {
    }

    public interface ILinkCustomIdAPI : INetGameAPI<LinkCustomIdParameter, LinkCustomIdResult, NetError>
    {
    }
}
