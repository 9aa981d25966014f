using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SocialFollowGetRewardAPI : PlayFabAPI<SocialFollowGetRewardParameter, SocialFollowGetRewardResult>, ISocialFollowGetRewardAPI
    {
        protected override void Run(SocialFollowGetRewardParameter param, AsyncResult<SocialFollowGetRewardParameter, SocialFollowGetRewardResult, NetError> async)
        {
            CloudScript(async, "socialFollowGetReward", ParameterHelper.ToParamData(param), (data, result) =>
            {
                DataModelHelper.GetMailAttachments(data, result.items, new List<InventoryItem>());
                result.statuses = SocialFollowGetStatusesAPI.Statuses(data["statuses"]);
            });
        }
    }
}
