using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetLevelUpRewardAPI : PlayFabAPI<GetLevelUpRewardParameter, GetLevelUpRewardResult>, IGetLevelUpRewardAPI
    {
        protected override void Run(GetLevelUpRewardParameter param, AsyncResult<GetLevelUpRewardParameter, GetLevelUpRewardResult, NetError> async)
        {
            CloudScript(async, "getLevelUpReward", null, (data, result) =>
            {
                result.level = (int)data["level"];
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
            });
        }
    }
}
