using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetPveVideoRewardAPI : PlayFabAPI<GetPveVideoRewardParameter, GetPveVideoRewardResult>, IGetPveVideoRewardAPI
    {
        protected override void Run(GetPveVideoRewardParameter param, AsyncResult<GetPveVideoRewardParameter, GetPveVideoRewardResult, NetError> async)
        {
            CloudScript(async, "getPveVideoReward", ParameterHelper.ToParamData(param), (data, result) => result.currentGold = (int)data["currentGold"]);
        }
    }
}
