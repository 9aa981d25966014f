using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UnlinkCustomIdAPI : PlayFabAPI<UnlinkCustomIdParameter, UnlinkCustomIdResult>, IUnlinkCustomIdAPI
    {
        protected override void Run(UnlinkCustomIdParameter param, AsyncResult<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError> async)
        {
            UnlinkCustomIDRequest request = new UnlinkCustomIDRequest();
            request.CustomId = param.customId;
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.UnlinkCustomID(request, ok, error), null);
        }
    }
}
