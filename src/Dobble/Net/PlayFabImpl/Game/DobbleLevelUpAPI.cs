using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class DobbleLevelUpAPI : PlayFabAPI<DobbleLevelUpParameter, DobbleLevelUpResult>, IDobbleLevelUpAPI
    {
        protected override void Run(DobbleLevelUpParameter param, AsyncResult<DobbleLevelUpParameter, DobbleLevelUpResult, NetError> async)
        {
            CloudScript(async, "dobbleLevelUp", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
