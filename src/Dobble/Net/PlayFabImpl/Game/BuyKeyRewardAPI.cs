using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class BuyKeyRewardAPI : PlayFabAPI<BuyKeyRewardParameter, BuyKeyRewardResult>, IBuyKeyRewardAPI
    {
        protected override void Run(BuyKeyRewardParameter param, AsyncResult<BuyKeyRewardParameter, BuyKeyRewardResult, NetError> async)
        {
            CloudScript(async, "buyKeyReward", Args("gem", param.gem.ToString()), (data, result) => result.gem = (int)data["gem"]);
        }
    }
}
