using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UploadSimplifiedPlayerInfo : PlayFabAPI<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult>, IUploadSimplifiedPlayerInfo
    {
        protected override void Run(UploadSimplifiedPlayerInfoParameter param, AsyncResult<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult, NetError> async)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string> { { "NickName", param.nickname }, { "IconId", param.iconId } };
            Client<UpdateUserDataResult>(async, (ok, error) => PlayFabClientAPI.UpdateUserData(request, ok, error), null);
        }
    }
}
