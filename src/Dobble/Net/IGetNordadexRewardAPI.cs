using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetNordadexRewardParameter : NetParameter
    {
    }

    public class GetNordadexRewardResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IGetNordadexRewardAPI : INetGameAPI<GetNordadexRewardParameter, GetNordadexRewardResult, NetError>
    {
    }
}
