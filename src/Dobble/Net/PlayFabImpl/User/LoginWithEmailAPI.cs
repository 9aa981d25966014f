using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LoginWithEmailAPI : PlayFabAPI<LoginWithEmailParameter, LoginResult>, ILoginWithEmailAPI
    {
        protected override void Run(LoginWithEmailParameter param, AsyncResult<LoginWithEmailParameter, LoginResult, NetError> async)
        {
            LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest();
            request.Email = param.email;
            request.Password = param.password;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.LoginWithEmailAddress(request, ok, error), PlayFabLogin.SignIn);
        }
    }
}
