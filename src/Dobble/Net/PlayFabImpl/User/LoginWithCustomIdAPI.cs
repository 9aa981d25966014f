using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LoginWithCustomIdAPI : PlayFabAPI<LoginWithCustomIdParameter, LoginResult>, ILoginWithCustomIdAPI
    {
        protected override void Run(LoginWithCustomIdParameter param, AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError> async)
        {
            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
            request.CustomId = param.customId;
            request.CreateAccount = param.createAccount;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.LoginWithCustomID(request, ok, error), PlayFabLogin.SignIn);
        }
    }
}
