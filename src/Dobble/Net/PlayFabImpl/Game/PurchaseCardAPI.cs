using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PurchaseCardAPI : PlayFabAPI<PurchaseCardParameter, PurchaseCardResult>, IPurchaseCardAPI
    {
        protected override void Run(PurchaseCardParameter param, AsyncResult<PurchaseCardParameter, PurchaseCardResult, NetError> async)
        {
            CloudScript(async, "purchaseCard", Args("itemId", param.itemId, "num", param.num.ToString(), "price", param.price.ToString()), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
