using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class FacebookGetInvitationRewardAPI : PlayFabAPI<FacebookGetInvitationRewardParameter, FacebookGetInvitationRewardResult>, IFacebookGetInvitationRewardAPI
    {
        protected override void Run(FacebookGetInvitationRewardParameter param, AsyncResult<FacebookGetInvitationRewardParameter, FacebookGetInvitationRewardResult, NetError> async)
        {
            CloudScript(async, "facebookGetInvitationReward", null, (data, result) =>
            {
                for (int i = 0; i < data["records"].Count; i++)
                {
                    FacebookInvitationRewardInfo record = new FacebookInvitationRewardInfo();
                    record.gotReward = (bool)data["records"][i]["gotReward"];
                    result.records.Add(record);
                }
                result.rewardItems = ItemList(data["rewardItems"]);
                DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems);
            });
        }
    }
}
