using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LoginWithDeviceIdAPI : PlayFabAPI<LoginWithDeviceIdParameter, LoginResult>, ILoginWithDeviceIdAPI
    {
        protected override void Run(LoginWithDeviceIdParameter param, AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError> async)
        {
            LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
            request.AndroidDeviceId = param.deviceId;
            request.AndroidDevice = param.deviceModel;
            request.OS = param.os;
            request.CreateAccount = param.createAccount;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.LoginWithAndroidDeviceID(request, ok, error), PlayFabLogin.SignIn);
        }
    }
}
