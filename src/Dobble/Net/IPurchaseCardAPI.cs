using System.Collections.Generic;

namespace Dobble.Net
{
    public class PurchaseCardParameter : NetParameter
    {
        public string itemId = string.Empty;
        public int num;
        public int price;
    }

    public class PurchaseCardResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IPurchaseCardAPI : INetGameAPI<PurchaseCardParameter, PurchaseCardResult, NetError>
    {
    }
}
