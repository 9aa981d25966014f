using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UpdateRegularDataAPI : PlayFabAPI<UpdateRegularDataParameter, UpdateRegularDataResult>, IUpdateRegularDataAPI
    {
        protected override void Run(UpdateRegularDataParameter param, AsyncResult<UpdateRegularDataParameter, UpdateRegularDataResult, NetError> async)
        {
            CloudScript(async, "updateRegularData", null, (data, result) =>
            {
                result.battleInfos = DataModelHelper.ToPVPBattleInfoDictionary(null, data["battleInfos"]);
                result.battleRecords = DataModelHelper.ToPVPBattleInfoDictionary(null, data["battleRecords"]);
            });
        }
    }
}
