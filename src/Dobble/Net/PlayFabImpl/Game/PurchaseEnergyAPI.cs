using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class PurchaseEnergyAPI : PlayFabAPI<PurchaseEnergyParameter, PurchaseEnergyResult>, IPurchaseEnergyAPI
    {
        protected override void Run(PurchaseEnergyParameter param, AsyncResult<PurchaseEnergyParameter, PurchaseEnergyResult, NetError> async)
        {
            CloudScript(async, "purchaseEnergy", null, null);
        }
    }
}
