using System.Collections.Generic;

namespace Dobble.Net
{
    public class ResetProfileParameter : NetParameter
    {
        public List<string> playerIds = new List<string>();
    }

    public class ResetProfileResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IResetProfileAPI : INetGameAPI<ResetProfileParameter, ResetProfileResult, NetError>
    {
    }
}
