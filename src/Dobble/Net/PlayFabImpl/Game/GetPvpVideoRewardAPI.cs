using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetPvpVideoRewardAPI : PlayFabAPI<GetPvpVideoRewardParameter, GetPvpVideoRewardResult>, IGetPvpVideoRewardAPI
    {
        protected override void Run(GetPvpVideoRewardParameter param, AsyncResult<GetPvpVideoRewardParameter, GetPvpVideoRewardResult, NetError> async)
        {
            CloudScript(async, "getPvpVideoReward", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.gold = (int)data["currentGold"];
                result.experience = (int)data["currentExperience"];
            });
        }
    }
}
