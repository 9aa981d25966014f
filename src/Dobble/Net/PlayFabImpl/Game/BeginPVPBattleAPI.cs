using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class BeginPVPBattleAPI : PlayFabAPI<BeginPVPBattleParameter, BeginPVPBattleResult>, IBeginPVPBattleAPI
    {
        protected override void Run(BeginPVPBattleParameter param, AsyncResult<BeginPVPBattleParameter, BeginPVPBattleResult, NetError> async)
        {
            CloudScript(async, "beginPVPBattle", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.battle = DataModelHelper.ToPVPBattleInfo(null, data["battle"]);
                result.rivalNotificationId = (string)data["rivalNotificationId"];
            });
        }
    }
}
