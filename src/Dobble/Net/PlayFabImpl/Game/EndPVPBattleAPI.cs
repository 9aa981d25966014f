using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class EndPVPBattleAPI : PlayFabAPI<EndPVPBattleParameter, EndPVPBattleResult>, IEndPVPBattleAPI
    {
        protected override void Run(EndPVPBattleParameter param, AsyncResult<EndPVPBattleParameter, EndPVPBattleResult, NetError> async)
        {
            CloudScript(async, "endPVPBattle", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.playerDuelPoint = (int)data["playerDuelPoint"];
                result.winnerId = (string)data["winnerId"];
                result.rivalNotificationId = (string)data["rivalNotificationId"];
            });
        }
    }
}
