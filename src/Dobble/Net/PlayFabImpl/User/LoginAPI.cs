using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LoginAPI : PlayFabAPI<LoginParameter, LoginResult>, ILoginAPI
    {
        protected override void Run(LoginParameter param, AsyncResult<LoginParameter, LoginResult, NetError> async)
        {
            LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();
            request.Username = param.username;
            request.Password = param.password;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.LoginWithPlayFab(request, ok, error), PlayFabLogin.SignIn);
        }
    }
}
