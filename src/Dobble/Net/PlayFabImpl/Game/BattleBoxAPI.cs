using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    // The battle-box slot calls, told apart by the server function they run.
    public abstract class BattleBoxAPI : PlayFabAPI<BattleBoxParameter, BattleBoxResult>
    {
        protected abstract string function { get; }

        protected override void Run(BattleBoxParameter param, AsyncResult<BattleBoxParameter, BattleBoxResult, NetError> async)
        {
            Dictionary<string, string> args = Args("slot", param.slot.ToString(), "gem", param.gem.ToString(), "time", ((long)param.accelerateTime).ToString());
            CloudScript(async, function, args, (data, result) =>
            {
                result.battleBoxStatus = DataModelHelper.ToPVPBattleBoxStatusInfos(null, data["battleBoxes"]);
                result.gem = Number(data, "gem") ?? 0;
                if (Has(data, "mail"))
                {
                    result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                }
            });
        }
    }

    public class OpenBattleBoxAPI : BattleBoxAPI, IOpenBattleBoxAPI
    {
        protected override string function { get { return "openBattleBox"; } }
    }

    public class AccelerateBattleBoxAPI : BattleBoxAPI, IAccelerateBattleBoxAPI
    {
        protected override string function { get { return "accelerateBattleBox"; } }
    }

    public class GetBattleBoxRewardAPI : BattleBoxAPI, IGetBattleBoxRewardAPI
    {
        protected override string function { get { return "getBattleBoxReward"; } }
    }
}
