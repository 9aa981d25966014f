using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class GetUserIdsWithFacebookIdsAPI : PlayFabAPI<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult>, IGetUserIdsWithFacebookIdsAPI
    {
        protected override void Run(GetUserIdsWithFacebookIdsParameter param, AsyncResult<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult, NetError> async)
        {
            GetPlayFabIDsFromFacebookIDsRequest request = new GetPlayFabIDsFromFacebookIDsRequest();
            request.FacebookIDs = param.facebookIds;
            Client<GetPlayFabIDsFromFacebookIDsResult>(async, (ok, error) => PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(request, ok, error), (answer, result) =>
            {
                foreach (KeyValuePair<string, string> pair in answer.Data)
                {
                    result.ids.Add(new KeyValuePair<string, string>(pair.Value, pair.Key));
                }
            });
        }
    }
}
