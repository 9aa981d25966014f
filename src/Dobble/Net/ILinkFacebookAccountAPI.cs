namespace Dobble.Net
{
    public class LinkFacebookAccountParameter : NetParameter
    {
        public string facebookToken = string.Empty;
    }

    public class LinkFacebookAccountResult : NetResult
    {
    }

    public interface ILinkFacebookAccountAPI : INetGameAPI<LinkFacebookAccountParameter, LinkFacebookAccountResult, NetError>
    {
    }
}
