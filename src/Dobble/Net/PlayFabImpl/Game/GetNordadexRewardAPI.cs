using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetNordadexRewardAPI : PlayFabAPI<GetNordadexRewardParameter, GetNordadexRewardResult>, IGetNordadexRewardAPI
    {
        protected override void Run(GetNordadexRewardParameter param, AsyncResult<GetNordadexRewardParameter, GetNordadexRewardResult, NetError> async)
        {
            CloudScript(async, "getNordadexReward", null, (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
