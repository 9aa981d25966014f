using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class ConsumeItemAPI : PlayFabAPI<ConsumeItemParameter, ConsumeItemResult>, IConsumeItemAPI
    {
        protected override void Run(ConsumeItemParameter param, AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> async)
        {
            CloudScript(async, "consumeItem", Args("itemInstanceId", param.uid, "count", param.count.ToString()), (data, result) =>
            {
                result.item = new InventoryItem();
                result.item.uid = (string)data["item"]["ItemInstanceId"];
                result.item.id = (string)data["item"]["ItemId"];
                result.item.count = (int)data["item"]["Count"];
            });
        }
    }
}
