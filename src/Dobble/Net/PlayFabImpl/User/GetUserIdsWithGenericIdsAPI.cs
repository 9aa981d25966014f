using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class GetUserIdsWithGenericIdsAPI : PlayFabAPI<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult>, IGetUserIdsWithGenericIdsAPI
    {
        protected override void Run(GetUserIdsWithGenericIdsParameter param, AsyncResult<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError> async)
        {
            GetPlayFabIDsFromGenericIDsRequest request = new GetPlayFabIDsFromGenericIDsRequest();
            request.GenericIDs = new List<GenericServiceId>();
            foreach (string id in param.genericIds)
            {
                request.GenericIDs.Add(new GenericServiceId { ServiceName = param.serviceName, UserId = id });
            }
            Client<GetPlayFabIDsFromGenericIDsResult>(async, (ok, error) => PlayFabClientAPI.GetPlayFabIDsFromGenericIDs(request, ok, error), (answer, result) => result.ids.AddRange(answer.Data.Values));
        }
    }
}
