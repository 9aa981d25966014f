using System;
using PlayFab;
using PlayFab.ClientModels;
using Dobble.Net;
using Dobble.Net.PlayFabImpl.User;

namespace Dobble.PlayFabWWWAPI
{
    // PlayFab calls made straight to its web API on behalf of another account: a sign-in that does not become
    // the game's session, and changes to that account through its session ticket (param.accessToken).
    public class PlayFabAPIWithWWW
    {
        public static readonly PlayFabAPIWithWWW instance = new PlayFabAPIWithWWW();

        public void LoginWithFacebook(LoginWithFacebookParameter param, NetResultCallback<Dobble.Net.LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            LoginWithFacebookRequest request = new LoginWithFacebookRequest();
            request.AccessToken = param.facebookToken;
            request.CreateAccount = param.createAccount;
            PlayFabWebAPI.LoginWithFacebook(request, answer => resultCallback(Login(answer)), error => errorCallback(ToNetError(error)));
        }

        public void LoginWithCustomId(LoginWithCustomIdParameter param, NetResultCallback<Dobble.Net.LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
            request.CustomId = param.customId;
            request.CreateAccount = param.createAccount;
            PlayFabWebAPI.LoginWithCustomID(request, answer => resultCallback(Login(answer)), error => errorCallback(ToNetError(error)));
        }

        public void AddGenericId(AddGenericIdParameter param, NetResultCallback<AddGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            AddGenericIDRequest request = new AddGenericIDRequest();
            request.GenericId = new GenericServiceId { ServiceName = param.serviceName, UserId = param.genericId };
            PlayFabWebAPI.AddGenericID(param.accessToken, request, answer => resultCallback(new AddGenericIdResult()), error => errorCallback(ToNetError(error)));
        }

        public void RemoveGenericId(RemoveGenericIdParameter param, NetResultCallback<RemoveGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            RemoveGenericIDRequest request = new RemoveGenericIDRequest();
            request.GenericId = new GenericServiceId { ServiceName = param.serviceName, UserId = param.genericId };
            PlayFabWebAPI.RemoveGenericID(param.accessToken, request, answer => resultCallback(new RemoveGenericIdResult()), error => errorCallback(ToNetError(error)));
        }

        public void UnlinkCustomId(UnlinkCustomIdParameter param, NetResultCallback<UnlinkCustomIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            UnlinkCustomIDRequest request = new UnlinkCustomIDRequest();
            request.CustomId = param.customId;
            PlayFabWebAPI.UnlinkCustomID(param.accessToken, request, answer => resultCallback(new UnlinkCustomIdResult()), error => errorCallback(ToNetError(error)));
        }

        public void UnlinkFacebookAccount(UnlinkFacebookAccountParameter param, NetResultCallback<UnlinkFacebookAccountResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
        {
            PlayFabWebAPI.UnlinkFacebookAccount(param.accessToken, new UnlinkFacebookAccountRequest(), answer => resultCallback(new UnlinkFacebookAccountResult()), error => errorCallback(ToNetError(error)));
        }

        static Dobble.Net.LoginResult Login(PlayFab.ClientModels.LoginResult answer)
        {
            Dobble.Net.LoginResult result = new Dobble.Net.LoginResult();
            PlayFabLogin.Read(answer, result);
            return result;
        }

        static NetError ToNetError(PlayFabError error)
        {
            ErrorCode code;
            if (!Enum.TryParse(error.Error.ToString(), out code))
            {
                code = ErrorCode.Unknown;
            }
            return new NetError(error.Error.ToString(), error.ErrorMessage, error.HttpStatus, error.HttpCode, code);
        }
    }
}
