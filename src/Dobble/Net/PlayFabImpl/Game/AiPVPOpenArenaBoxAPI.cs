using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AiPVPOpenArenaBoxAPI : PlayFabAPI<AiPVPOpenArenaBoxParameter, AiPVPOpenArenaBoxResult>, IAiPVPOpenArenaBoxAPI
    {
        protected override void Run(AiPVPOpenArenaBoxParameter param, AsyncResult<AiPVPOpenArenaBoxParameter, AiPVPOpenArenaBoxResult, NetError> async)
        {
            CloudScript(async, "aiPVPOpenArenaBox", Args("isTutorial", param.isTutorial.ToString().ToLower()), (data, result) =>
            {
                result.star = (int)data["star"];
                result.boxStatus = AiPVPGetBattleResultAPI.BoxStatus(data["boxStatus"]);
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
            });
        }
    }
}
