using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetKeyBoxRewardResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IGetKeyBoxRewardAPI : INetGameAPI<GetKeyBoxRewardParameter, GetKeyBoxRewardResult, NetError>
    {
    }
}
