using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class RemoveGenericIdAPI : PlayFabAPI<RemoveGenericIdParameter, RemoveGenericIdResult>, IRemoveGenericIdAPI
    {
        protected override void Run(RemoveGenericIdParameter param, AsyncResult<RemoveGenericIdParameter, RemoveGenericIdResult, NetError> async)
        {
            RemoveGenericIDRequest request = new RemoveGenericIDRequest();
            request.GenericId = new GenericServiceId { ServiceName = param.serviceName, UserId = param.genericId };
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.RemoveGenericID(request, ok, error), null);
        }
    }
}
