using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class OpenRewardBoxAPI : PlayFabAPI<OpenRewardBoxParameter, OpenRewardBoxResult>, IOpenRewardBoxAPI
    {
        protected override void Run(OpenRewardBoxParameter param, AsyncResult<OpenRewardBoxParameter, OpenRewardBoxResult, NetError> async)
        {
            CloudScript(async, "openRewardBox", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.rewardItems = ItemList(data["rewardItems"]);
                DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems);
            });
        }
    }
}
