using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class RefreshDailySoloInfoAPI : PlayFabAPI<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>, IRefreshDailySoloInfoAPI
    {
        protected override void Run(RefreshDailySoloInfoParameter param, AsyncResult<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult, NetError> async)
        {
            CloudScript(async, "refreshDailySoloInfo", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.day = (string)data["day"];
                for (int i = 0; i < data["ranks"].Count; i++)
                {
                    result.ranks.Add(DataModelHelper.ToUserEventRankInfo(null, data["ranks"][i]));
                }
                result.userRank = DataModelHelper.ToUserEventRankInfo(null, data["user"]);
            });
        }
    }
}
