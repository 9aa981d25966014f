using System.Collections.Generic;

namespace Dobble.Net
{
    public class FacebookGetInvitationRewardParameter : NetParameter
    {
    }

    public class FacebookGetInvitationRewardResult : NetResult
    {
        public List<FacebookInvitationRewardInfo> records = new List<FacebookInvitationRewardInfo>();
        public List<ItemInfo> rewardItems = new List<ItemInfo>();
        public List<ItemInfo> items = new List<ItemInfo>();
        public List<InventoryItem> inventoryItems = new List<InventoryItem>();
    }

    public interface IFacebookGetInvitationRewardAPI : INetGameAPI<FacebookGetInvitationRewardParameter, FacebookGetInvitationRewardResult, NetError>
    {
    }
}
