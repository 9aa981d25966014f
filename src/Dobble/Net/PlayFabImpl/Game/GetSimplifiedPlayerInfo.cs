using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetSimplifiedPlayerInfo : PlayFabAPI<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult>, IGetSimplifiedPlayerInfo
    {
        protected override void Run(GetSimplifiedPlayerInfoParameter param, AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> async)
        {
            CloudScript(async, "getSimplifiedPlayerInfo", ParameterHelper.ToParamData(param), (data, result) => result.players = Players(data["players"]));
        }
    }
}
