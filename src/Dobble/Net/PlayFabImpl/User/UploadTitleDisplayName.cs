using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UploadTitleDisplayName : PlayFabAPI<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>, IUploadTitleDisplayName
    {
        protected override void Run(UploadTitleDisplayNameParameter param, AsyncResult<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError> async)
        {
            UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();
            request.DisplayName = param.displayName;
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserTitleDisplayName(request, ok, error), null);
        }
    }
}
