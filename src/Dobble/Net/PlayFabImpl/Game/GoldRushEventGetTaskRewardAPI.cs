using System.Collections.Generic;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GoldRushEventGetTaskRewardAPI : PlayFabAPI<GoldRushEventGetTaskRewardParameter, GoldRushEventGetTaskRewardResult>, IGoldRushEventGetTaskRewardAPI
    {
        protected override void Run(GoldRushEventGetTaskRewardParameter param, AsyncResult<GoldRushEventGetTaskRewardParameter, GoldRushEventGetTaskRewardResult, NetError> async)
        {
            CloudScript(async, "goldRushEventGetTaskReward", ParameterHelper.ToParamData(param), (data, result) =>
            {
                DataModelHelper.GetMailAttachments(data, result.items, new List<InventoryItem>());
                DataModelHelper.ToGoldRushEventStatusInfoDictionary(result.statuses, data["statuses"]);
            });
        }
    }
}
