using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class EndPVPBotBattleAPI : PlayFabAPI<EndPVPBotBattleParameter, EndPVPBotBattleResult>, IEndPVPBotBattleAPI
    {
        protected override void Run(EndPVPBotBattleParameter param, AsyncResult<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError> async)
        {
            CloudScript(async, "endPVPBotBattle", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.playerDuelPoint = (int)data["playerDuelPoint"];
                result.winnerId = (string)data["winnerId"];
            });
        }
    }
}
