using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetMMRLadderResult : NetResult
    {
        public List<UserMMRRankInfo> infos = new List<UserMMRRankInfo>();
    }

    public interface IGetMMRLadderAPI : INetGameAPI<GetMMRLadderParameter, GetMMRLadderResult, NetError>
    {
    }
}
