namespace Dobble.Net
{
    public class PVPBotMatchParameter : NetParameter
    {
    }

    public class PVPBotMatchResult : NetResult
    {
        public BotInfo bot;
    }

    public interface IPVPBotMatchAPI : INetGameAPI<PVPBotMatchParameter, PVPBotMatchResult, NetError>
    {
    }
}
