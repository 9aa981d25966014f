using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class GetAccountInfoAPI : PlayFabAPI<GetAccountInfoParameter, GetAccountInfoResult>, IGetAccountInfoAPI
    {
        protected override void Run(GetAccountInfoParameter param, AsyncResult<GetAccountInfoParameter, GetAccountInfoResult, NetError> async)
        {
            CloudScript(async, "getAccountInfo", Args("userId", param.userId, "nickName", param.nickName, "username", param.username), (data, result) =>
            {
                result.accountInfo = new AccountInfo();
                result.accountInfo.userId = (string)data["userId"];
                result.accountInfo.userName = (string)data["userName"] ?? string.Empty;
                result.accountInfo.nickName = (string)data["nickName"] ?? string.Empty;
                result.accountInfo.deviceId = (string)data["deviceId"] ?? string.Empty;
                result.accountInfo.deviceName = (string)data["deviceName"] ?? string.Empty;
                result.accountInfo.playrealId = (string)data["playrealId"] ?? string.Empty;
                result.accountInfo.facebookId = (string)data["facebookId"] ?? string.Empty;
                result.accountInfo.inviterId = (string)data["inviterId"] ?? string.Empty;
            });
        }
    }
}
