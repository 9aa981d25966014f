using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AiPVPGetAiInfoAPI : PlayFabAPI<AiPVPGetAiInfoParameter, AiPVPGetAiInfoResult>, IAiPVPGetAiInfoAPI
    {
        protected override void Run(AiPVPGetAiInfoParameter param, AsyncResult<AiPVPGetAiInfoParameter, AiPVPGetAiInfoResult, NetError> async)
        {
            CloudScript(async, "aiPVPGetAiInfo", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.playerInfo = DataModelHelper.ToAiPVPPlayerInfo(null, data["player"]);
                result.aiInfo = DataModelHelper.ToAiBattleInfo(null, data["ai"]);
            });
        }
    }
}
