using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PVPBotMatchAPI : PlayFabAPI<PVPBotMatchParameter, PVPBotMatchResult>, IPVPBotMatchAPI
    {
        protected override void Run(PVPBotMatchParameter param, AsyncResult<PVPBotMatchParameter, PVPBotMatchResult, NetError> async)
        {
            CloudScript(async, "pVPBotMatch", null, (data, result) => result.bot = DataModelHelper.ToBotInfo(null, data["bot"]));
        }
    }
}
