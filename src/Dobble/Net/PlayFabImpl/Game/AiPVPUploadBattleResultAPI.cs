using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AiPVPUploadBattleResultAPI : PlayFabAPI<AiPVPUploadBattleResultParameter, AiPVPUploadBattleResultResult>, IAiPVPUploadBattleResultAPI
    {
        protected override void Run(AiPVPUploadBattleResultParameter param, AsyncResult<AiPVPUploadBattleResultParameter, AiPVPUploadBattleResultResult, NetError> async)
        {
            CloudScript(async, "aiPVPUploadBattleResult", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.battleBoxRecord = (int)data["battleBoxRecord"];
                result.battleBoxStatus = DataModelHelper.ToPVPBattleBoxStatusInfos(null, data["battleBoxes"]);
                if (Has(data, "goldRushStatus"))
                {
                    DataModelHelper.ToGoldRushEventStatusInfoDictionary(result.goldRushStatus, data["goldRushStatus"]);
                }
            });
        }
    }
}
