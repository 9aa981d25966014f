using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class ResetProfileAPI : PlayFabAPI<ResetProfileParameter, ResetProfileResult>, IResetProfileAPI
    {
        protected override void Run(ResetProfileParameter param, AsyncResult<ResetProfileParameter, ResetProfileResult, NetError> async)
        {
            CloudScript(async, "resetProfile", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
