namespace Dobble.Net.PlayFabImpl.Game
{
    public class GoldRushEventGetStatusAPI : PlayFabAPI<GoldRushEventGetStatusParameter, GoldRushEventGetStatusResult>, IGoldRushEventGetStatusAPI
    {
        protected override void Run(GoldRushEventGetStatusParameter param, AsyncResult<GoldRushEventGetStatusParameter, GoldRushEventGetStatusResult, NetError> async)
        {
            CloudScript(async, "goldRushEventGetStatus", null, (data, result) => DataModelHelper.ToGoldRushEventStatusInfoDictionary(result.statuses, data["statuses"]));
        }
    }
}
