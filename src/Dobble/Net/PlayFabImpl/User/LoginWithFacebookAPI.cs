using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LoginWithFacebookAPI : PlayFabAPI<LoginWithFacebookParameter, LoginResult>, ILoginWithFacebookAPI
    {
        protected override void Run(LoginWithFacebookParameter param, AsyncResult<LoginWithFacebookParameter, LoginResult, NetError> async)
        {
            LoginWithFacebookRequest request = new LoginWithFacebookRequest();
            request.AccessToken = param.facebookToken;
            request.CreateAccount = param.createAccount;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.LoginWithFacebook(request, ok, error), PlayFabLogin.SignIn);
        }
    }
}
