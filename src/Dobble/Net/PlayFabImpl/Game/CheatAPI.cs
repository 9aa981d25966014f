using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class CheatAPI : PlayFabAPI<CheatParameter, CheatResult>, ICheatAPI
    {
        protected override void Run(CheatParameter param, AsyncResult<CheatParameter, CheatResult, NetError> async)
        {
            CloudScript(async, "cheat", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
