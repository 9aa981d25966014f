using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetMailAttachmentsParameter : NetParameter
    {
        public List<string> mailIds = new List<string>();
    }

    public class GetMailAttachmentsResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IGetMailAttachmentsAPI : INetGameAPI<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError>
    {
    }
}
