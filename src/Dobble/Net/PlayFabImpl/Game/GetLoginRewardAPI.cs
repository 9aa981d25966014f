using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetLoginRewardAPI : PlayFabAPI<GetLoginRewardParameter, GetLoginRewardResult>, IGetLoginRewardAPI
    {
        protected override void Run(GetLoginRewardParameter param, AsyncResult<GetLoginRewardParameter, GetLoginRewardResult, NetError> async)
        {
            CloudScript(async, "getLoginReward", null, (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.nextGetLoginRewardTimestamp = (long)data["nextGetLoginRewardTimestamp"];
            });
        }
    }
}
