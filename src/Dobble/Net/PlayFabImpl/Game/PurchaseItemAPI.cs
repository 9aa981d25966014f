using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PurchaseItemAPI : PlayFabAPI<PurchaseItemParameter, PurchaseItemResult>, IPurchaseItemAPI
    {
        protected override void Run(PurchaseItemParameter param, AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError> async)
        {
            PurchaseItemRequest request = new PurchaseItemRequest();
            request.ItemId = param.itemId;
            request.VirtualCurrency = param.currency == ItemType.Gem ? "HC" : "SC";
            request.Price = param.price;
            request.StoreId = param.shopID;
            Client<PlayFab.ClientModels.PurchaseItemResult>(async, (ok, error) => PlayFabClientAPI.PurchaseItem(request, ok, error), (answer, result) =>
            {
                foreach (ItemInstance instance in answer.Items)
                {
                    result.items.Add(DataModelHelper.ToInventoryItem(instance));
                }
            });
        }
    }
}
