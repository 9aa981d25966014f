using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UpdateNotificationStatusAPI : PlayFabAPI<UpdateNotificationStatusParameter, NetResult>, IUpdateNotificationStatusAPI
    {
        protected override void Run(UpdateNotificationStatusParameter param, AsyncResult<UpdateNotificationStatusParameter, NetResult, NetError> async)
        {
            CloudScript(async, "updateNotificationStatus", ParameterHelper.ToParamData(param), null);
        }
    }
}
