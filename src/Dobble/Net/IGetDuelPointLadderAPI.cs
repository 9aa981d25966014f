using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetDuelPointLadderResult : NetResult
    {
        public List<UserLadderInfo> infos = new List<UserLadderInfo>();
    }

    public interface IGetDuelPointLadderAPI : INetGameAPI<GetDuelPointLadderParameter, GetDuelPointLadderResult, NetError>
    {
    }
}
