using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UploadNicknameAPI : PlayFabAPI<UploadNicknameParameter, UploadNicknameResult>, IUploadNicknameAPI
    {
        protected override void Run(UploadNicknameParameter param, AsyncResult<UploadNicknameParameter, UploadNicknameResult, NetError> async)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string> { { "NickName", param.nickname } };
            Client<UpdateUserDataResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserData(request, ok, error), null);
        }
    }
}
