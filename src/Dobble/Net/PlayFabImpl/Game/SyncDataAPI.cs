using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SyncDataAPI : PlayFabAPI<SyncDataParameter, SyncDataResult>, ISyncDataAPI
    {
        protected override void Run(SyncDataParameter param, AsyncResult<SyncDataParameter, SyncDataResult, NetError> async)
        {
            CloudScript(async, "syncData", ParameterHelper.ToParamData(param), null);
        }
    }
}
