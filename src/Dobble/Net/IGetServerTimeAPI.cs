namespace Dobble.Net
{
    public class GetServerTimeParameter : NetParameter
    {
    }

    public class GetServerTimeResult : NetResult
    {
        public long serverTime;
    }

    public interface IGetServerTimeAPI : INetGameAPI<GetServerTimeParameter, GetServerTimeResult, NetError>
    {
    }
}
