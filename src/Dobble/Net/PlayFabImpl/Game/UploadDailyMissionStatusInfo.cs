using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UploadDailyMissionStatusInfo : PlayFabAPI<UploadDailyMissionStatusParameter, UploadDailyMissionStatusResult>, IUploadDailyMissionStatusInfo
    {
        protected override void Run(UploadDailyMissionStatusParameter param, AsyncResult<UploadDailyMissionStatusParameter, UploadDailyMissionStatusResult, NetError> async)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string> { { "DailyMissionStatus", DataModelHelper.ToJsonData(param.dailyMissionStatus).ToJson() } };
            Client<UpdateUserDataResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserData(request, ok, error), null);
        }
    }
}
