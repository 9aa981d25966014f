using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetRandomActivePlayersParameter : NetParameter
    {
        public int count;
    }

    public class GetRandomActivePlayersResult : NetResult
    {
        public List<SimplifiedPlayerInfo> players = new List<SimplifiedPlayerInfo>();
    }

    public interface IGetRandomActivePlayersAPI : INetGameAPI<GetRandomActivePlayersParameter, GetRandomActivePlayersResult, NetError>
    {
    }
}
