using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetPVEMissionRewardsAPI : PlayFabAPI<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult>, IGetPVEMissionRewardsAPI
    {
        protected override void Run(GetPVEMissionRewardsParameter param, AsyncResult<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult, NetError> async)
        {
            CloudScript(async, "getPVEMissionRewards", ParameterHelper.ToParamData(param), (data, result) => result.mail = DataModelHelper.ToMailInfo(null, data["mail"]));
        }
    }
}
