using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PVPActiveMatchAPI : PlayFabAPI<PVPActiveMatchParameter, PVPActiveMatchResult>, IPVPActiveMatchAPI
    {
        protected override void Run(PVPActiveMatchParameter param, AsyncResult<PVPActiveMatchParameter, PVPActiveMatchResult, NetError> async)
        {
            CloudScript(async, "aiPVPMatch", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.opponentId = (string)data["opponentId"];
                result.skipCount = Number(data, "skipCount");
                result.gold = Number(data, "gold");
            });
        }
    }
}
