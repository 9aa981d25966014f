using System.Collections.Generic;

namespace Dobble.Net
{
    public class CheatParameter : NetParameter
    {
        public List<string> modifyItemIds = new List<string>();
        public List<int> modifyItemCounts = new List<int>();
    }

    public class CheatResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface ICheatAPI : INetGameAPI<CheatParameter, CheatResult, NetError>
    {
    }
}
