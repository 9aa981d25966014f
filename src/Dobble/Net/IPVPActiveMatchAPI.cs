namespace Dobble.Net
{
    public class PVPActiveMatchResult : NetResult
    {
        public string opponentId;
        public int? skipCount;
        public int? gold;
    }

    public interface IPVPActiveMatchAPI : INetGameAPI<PVPActiveMatchParameter, PVPActiveMatchResult, NetError>
    {
    }
}
