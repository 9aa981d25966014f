using System.Collections.Generic;

namespace Dobble.Net
{
    public class OpenRewardBoxResult : NetResult
    {
        public List<ItemInfo> rewardItems = new List<ItemInfo>();
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IOpenRewardBoxAPI : INetGameAPI<OpenRewardBoxParameter, OpenRewardBoxResult, NetError>
    {
    }
}
