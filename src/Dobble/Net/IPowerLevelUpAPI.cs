using System.Collections.Generic;

namespace Dobble.Net
{
    public class PowerLevelUpParameter : NetParameter
    {
        public string powerId = string.Empty;
    }

    public class PowerLevelUpResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IPowerLevelUpAPI : INetGameAPI<PowerLevelUpParameter, PowerLevelUpResult, NetError>
    {
    }
}
