using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class EndPVPTutorialBattleAPI : PlayFabAPI<EndPVPTutorialBattleParameter, EndPVPTutorialBattleResult>, IEndPVPTutorialBattleAPI
    {
        protected override void Run(EndPVPTutorialBattleParameter param, AsyncResult<EndPVPTutorialBattleParameter, EndPVPTutorialBattleResult, NetError> async)
        {
            CloudScript(async, "endPVPTutorialBattle", null, (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.playerDuelPoint = (int)data["playerDuelPoint"];
            });
        }
    }
}
