using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class FinishIAPPurchaseAPI : PlayFabAPI<FinishIAPPurchaseParameter, FinishIAPPurchaseResult>, IFinishIAPPurchaseAPI
    {
        protected override void Run(FinishIAPPurchaseParameter param, AsyncResult<FinishIAPPurchaseParameter, FinishIAPPurchaseResult, NetError> async)
        {
            CloudScript(async, "finishIAPPurchase", Args("activity_id", param.activity_id, "revenue", param.revenue.ToString()), null);
        }
    }
}
