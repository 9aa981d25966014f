using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class AddGenericIdAPI : PlayFabAPI<AddGenericIdParameter, AddGenericIdResult>, IAddGenericIdAPI
    {
        protected override void Run(AddGenericIdParameter param, AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError> async)
        {
            AddGenericIDRequest request = new AddGenericIDRequest();
            request.GenericId = new GenericServiceId { ServiceName = param.serviceName, UserId = param.genericId };
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.AddGenericID(request, ok, error), null);
        }
    }
}
