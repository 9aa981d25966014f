using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetKeyBoxRewardAPI : PlayFabAPI<GetKeyBoxRewardParameter, GetKeyBoxRewardResult>, IGetKeyBoxRewardAPI
    {
        protected override void Run(GetKeyBoxRewardParameter param, AsyncResult<GetKeyBoxRewardParameter, GetKeyBoxRewardResult, NetError> async)
        {
            CloudScript(async, "getKeyBoxReward", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
