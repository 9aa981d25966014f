using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetCatalogItemsAPI : PlayFabAPI<GetCatalogItemsParameter, GetCatalogItemsResults>, IGetCatalogItemsAPI
    {
        protected override void Run(GetCatalogItemsParameter param, AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> async)
        {
            Client<GetCatalogItemsResult>(async, (ok, error) => PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), ok, error), (answer, result) => result.Catalog = answer.Catalog);
        }
    }
}
