using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UploadInvitorIdAPI : PlayFabAPI<UploadInvitorIdParameter, UploadInvitorIdResult>, IUploadInvitorIdAPI
    {
        protected override void Run(UploadInvitorIdParameter param, AsyncResult<UploadInvitorIdParameter, UploadInvitorIdResult, NetError> async)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string> { { "InviterId", param.inviterId } };
            Client<UpdateUserDataResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserData(request, ok, error), null);
        }
    }
}
