using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetGachaVideoRewardAPI : PlayFabAPI<GetGachaVideoRewardParameter, GetGachaVideoRewardResult>, IGetGachaVideoRewardAPI
    {
        protected override void Run(GetGachaVideoRewardParameter param, AsyncResult<GetGachaVideoRewardParameter, GetGachaVideoRewardResult, NetError> async)
        {
            CloudScript(async, "getGachaVideoReward", ParameterHelper.ToParamData(param), (data, result) => result.currentGold = (int)data["currentGold"]);
        }
    }
}
