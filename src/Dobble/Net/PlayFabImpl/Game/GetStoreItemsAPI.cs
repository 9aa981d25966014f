using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetStoreItemsAPI : PlayFabAPI<GetStoreItemsParameter, GetStoreItemsResults>, IGetStoreItemsAPI
    {
        protected override void Run(GetStoreItemsParameter param, AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError> async)
        {
            GetStoreItemsRequest request = new GetStoreItemsRequest();
            request.StoreId = param.StoreId;
            Client<GetStoreItemsResult>(async, (ok, error) => PlayFabClientAPI.GetStoreItems(request, ok, error), (answer, result) => result.Store = answer.Store);
        }
    }
}
