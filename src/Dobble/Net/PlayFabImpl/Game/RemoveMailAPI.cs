using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class RemoveMailAPI : PlayFabAPI<RemoveMailParameter, RemoveMailResult>, IRemoveMailAPI
    {
        protected override void Run(RemoveMailParameter param, AsyncResult<RemoveMailParameter, RemoveMailResult, NetError> async)
        {
            CloudScript(async, "removeMail", Args("email_tokens", ParameterHelper.ToJsonArray(param.mailIds).ToJson()), null);
        }
    }
}
