namespace Dobble.Net
{
    public class ServerRedirectInfo
    {
        public string version;
        public string serverId;
    }
}
