using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetInventoryAPI : PlayFabAPI<GetInventoryParameter, GetInventoryResult>, IGetInventoryAPI
    {
        protected override void Run(GetInventoryParameter param, AsyncResult<GetInventoryParameter, GetInventoryResult, NetError> async)
        {
            Client<GetUserInventoryResult>(async, (ok, error) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, error), (answer, result) =>
            {
                int value;
                result.gold = answer.VirtualCurrency.TryGetValue("SC", out value) ? value : 0;
                result.gem = answer.VirtualCurrency.TryGetValue("HC", out value) ? value : 0;
                result.onlineEnergy = answer.VirtualCurrency.TryGetValue("AP", out value) ? value : 0;
                result.inventoryItems = new Dictionary<string, InventoryItem>();
                foreach (ItemInstance instance in answer.Inventory)
                {
                    result.inventoryItems[instance.ItemInstanceId] = DataModelHelper.ToInventoryItem(instance);
                }
            });
        }
    }
}
