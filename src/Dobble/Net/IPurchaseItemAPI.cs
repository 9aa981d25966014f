using System.Collections.Generic;

namespace Dobble.Net
{
    public class PurchaseItemParameter : NetParameter
    {
        public string itemId = string.Empty;
        public int price;
        public ItemType currency = ItemType.Gold;
        public string shopID = string.Empty;
    }

    public class PurchaseItemResult : NetResult
    {
        public List<InventoryItem> items = new List<InventoryItem>();
    }

    public interface IPurchaseItemAPI : INetGameAPI<PurchaseItemParameter, PurchaseItemResult, NetError>
    {
    }
}
