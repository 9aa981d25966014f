using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetInventoryParameter : NetParameter
    {
    }

    public class GetInventoryResult : NetResult
    {
        public int? gold;
        public int? gem;
        public int? onlineEnergy;
        public Dictionary<string, InventoryItem> inventoryItems;
    }

    public interface IGetInventoryAPI : INetGameAPI<GetInventoryParameter, GetInventoryResult, NetError>
    {
    }
}
