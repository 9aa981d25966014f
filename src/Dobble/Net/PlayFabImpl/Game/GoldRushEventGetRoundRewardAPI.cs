namespace Dobble.Net.PlayFabImpl.Game
{
    public class GoldRushEventGetRoundRewardAPI : PlayFabAPI<GoldRushEventGetRoundRewardParameter, GoldRushEventGetRoundRewardResult>, IGoldRushEventGetRoundRewardAPI
    {
        protected override void Run(GoldRushEventGetRoundRewardParameter param, AsyncResult<GoldRushEventGetRoundRewardParameter, GoldRushEventGetRoundRewardResult, NetError> async)
        {
            CloudScript(async, "goldRushEventGetRoundReward", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                DataModelHelper.ToGoldRushEventStatusInfoDictionary(result.statuses, data["statuses"]);
            });
        }
    }
}
