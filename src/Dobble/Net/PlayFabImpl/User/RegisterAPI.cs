using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class RegisterAPI : PlayFabAPI<RegisterParameter, RegisterResult>, IRegisterAPI
    {
        protected override void Run(RegisterParameter param, AsyncResult<RegisterParameter, RegisterResult, NetError> async)
        {
            RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest();
            request.Username = param.username;
            request.Password = param.password;
            request.Email = param.email;
            Client<PlayFab.ClientModels.LoginResult>(async, (ok, error) => PlayFabClientAPI.RegisterPlayFabUser(request, ok, error), (answer, result) =>
            {
                PlayFabLogin.SignIn(answer, new LoginResult());
                result.id = answer.PlayFabId;
            });
        }
    }
}
