using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetDailyMissionRewardAPI : PlayFabAPI<GetDailyMissionRewardParameter, GetDailyMissionRewardResult>, IGetDailyMissionRewardAPI
    {
        protected override void Run(GetDailyMissionRewardParameter param, AsyncResult<GetDailyMissionRewardParameter, GetDailyMissionRewardResult, NetError> async)
        {
            CloudScript(async, "getDailyMissionReward", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.mailInfo = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.status = DataModelHelper.ToDailyMissionStatusInfo(null, data["status"]);
            });
        }
    }
}
