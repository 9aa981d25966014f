using System.Collections.Generic;

namespace Dobble.Net
{
    public class DobbleLevelUpParameter : NetParameter
    {
        public string dobbleId = string.Empty;
    }

    public class DobbleLevelUpResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IDobbleLevelUpAPI : INetGameAPI<DobbleLevelUpParameter, DobbleLevelUpResult, NetError>
    {
    }
}
