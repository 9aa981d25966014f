using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetSimplifiedPlayerInfoParameter : NetParameter
    {
        public List<string> playerIds = new List<string>();
    }

    public class GetSimplifiedPlayerInfoResult : NetResult
    {
        public List<SimplifiedPlayerInfo> players = new List<SimplifiedPlayerInfo>();
    }

    public interface IGetSimplifiedPlayerInfo : INetGameAPI<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError>
    {
    }
}
