using System.Collections.Generic;

namespace Dobble.Net
{
    public class GoldRushEventGetStatusParameter : NetParameter
    {
    }

    public class GoldRushEventGetStatusResult : NetResult
    {
        public Dictionary<string, GoldRushEventStatusInfo> statuses = new Dictionary<string, GoldRushEventStatusInfo>();
    }

    public interface IGoldRushEventGetStatusAPI : INetGameAPI<GoldRushEventGetStatusParameter, GoldRushEventGetStatusResult, NetError>
    {
    }
}
