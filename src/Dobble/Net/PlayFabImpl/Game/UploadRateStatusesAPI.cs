using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UploadRateStatusesAPI : PlayFabAPI<UploadRateStatusesParameter, UploadRateStatusesResult>, IUploadRateStatusesAPI
    {
        protected override void Run(UploadRateStatusesParameter param, AsyncResult<UploadRateStatusesParameter, UploadRateStatusesResult, NetError> async)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string> { { "RateStatus", DataModelHelper.ToJsonData(param.statuses).ToJson() } };
            Client<UpdateUserDataResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserData(request, ok, error), null);
        }
    }
}
