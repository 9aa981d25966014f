using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetSocialRewardAPI : PlayFabAPI<GetSocialRewardParameter, GetSocialRewardResult>, IGetSocialRewardAPI
    {
        protected override void Run(GetSocialRewardParameter param, AsyncResult<GetSocialRewardParameter, GetSocialRewardResult, NetError> async)
        {
            CloudScript(async, "getSocialReward", ParameterHelper.ToParamData(param), (data, result) => result.mail = DataModelHelper.ToMailInfo(null, data["mail"]));
        }
    }
}
