using System.Collections.Generic;

namespace Dobble.Net
{
    public class GoldRushEventGetTaskRewardResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public Dictionary<string, GoldRushEventStatusInfo> statuses = new Dictionary<string, GoldRushEventStatusInfo>();
    }

    public interface IGoldRushEventGetTaskRewardAPI : INetGameAPI<GoldRushEventGetTaskRewardParameter, GoldRushEventGetTaskRewardResult, NetError>
    {
    }
}
