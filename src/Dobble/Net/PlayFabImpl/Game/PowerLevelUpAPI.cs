using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PowerLevelUpAPI : PlayFabAPI<PowerLevelUpParameter, PowerLevelUpResult>, IPowerLevelUpAPI
    {
        protected override void Run(PowerLevelUpParameter param, AsyncResult<PowerLevelUpParameter, PowerLevelUpResult, NetError> async)
        {
            CloudScript(async, "powerLevelUp", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
