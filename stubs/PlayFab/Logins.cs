// Stands in for the sign-in and account-linking side of the game's PlayFab title, shared by the client API
// and the web API (calls made with another player's session ticket).
using System;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    internal static class Logins
    {
        public static LoginResult Device(LoginWithAndroidDeviceIDRequest request)
        {
            if (string.IsNullOrEmpty(request.AndroidDeviceId))
            {
                throw PlayFabServer.Error("InvalidParams", "A device id is needed");
            }
            return PlayFabServer.Login(p => p.DeviceId == request.AndroidDeviceId, request.CreateAccount, p => { p.DeviceId = request.AndroidDeviceId; p.DeviceModel = request.AndroidDevice; });
        }

        public static LoginResult CustomID(LoginWithCustomIDRequest request)
        {
            if (string.IsNullOrEmpty(request.CustomId))
            {
                throw PlayFabServer.Error("InvalidParams", "A custom id is needed");
            }
            return PlayFabServer.Login(p => p.CustomId == request.CustomId, request.CreateAccount, p => p.CustomId = request.CustomId);
        }

        public static LoginResult Facebook(LoginWithFacebookRequest request)
        {
            string facebookId = PlayFabServer.FacebookId(request.AccessToken);
            return PlayFabServer.Login(p => p.FacebookId == facebookId, request.CreateAccount, p => p.FacebookId = facebookId);
        }

        public static LoginResult Password(Func<PlayerRecord, bool> match, string password)
        {
            LoginResult result = PlayFabServer.Login(p => match(p) && p.Password != null, false, null);
            if (PlayFabServer.Find(result.PlayFabId).Password != password)
            {
                throw PlayFabServer.Error("InvalidUsernameOrPassword", "Invalid username or password");
            }
            return result;
        }

        public static LoginResult Register(RegisterPlayFabUserRequest request)
        {
            if (string.IsNullOrEmpty(request.Username) || request.Username.Length < 3 || string.IsNullOrEmpty(request.Password) || request.Password.Length < 6)
            {
                throw PlayFabServer.Error("InvalidUsername", "A username of 3 or more characters and a password of 6 or more are needed");
            }
            if (PlayFabServer.FindBy(p => p.Username == request.Username || (request.Email != null && p.Email == request.Email)) != null)
            {
                throw PlayFabServer.Error("UsernameNotAvailable", "Username or email not available");
            }
            return PlayFabServer.Login(p => false, true, p => { p.Username = request.Username; p.Password = request.Password; p.Email = request.Email; });
        }

        public static EmptyResult UnlinkCustomID(PlayerRecord p, UnlinkCustomIDRequest request)
        {
            if (p.CustomId == null || (request.CustomId != null && p.CustomId != request.CustomId))
            {
                throw PlayFabServer.Error("CustomIdNotLinked", "That custom id is not linked to this player");
            }
            p.CustomId = null;
            return new EmptyResult();
        }

        public static EmptyResult UnlinkFacebook(PlayerRecord p)
        {
            if (p.FacebookId == null)
            {
                throw PlayFabServer.Error("AccountNotLinked", "No Facebook account is linked to this player");
            }
            p.FacebookId = null;
            return new EmptyResult();
        }

        public static EmptyResult AddGenericID(PlayerRecord p, GenericServiceId id)
        {
            PlayFabServer.Claim(p, o => o.GenericIds.ContainsKey(id.ServiceName) && o.GenericIds[id.ServiceName] == id.UserId, () => { });
            string held;
            if (p.GenericIds.TryGetValue(id.ServiceName, out held) && held != id.UserId)
            {
                throw PlayFabServer.Error("IdentifierAlreadyClaimed", "This player already has an id of service " + id.ServiceName);
            }
            p.GenericIds[id.ServiceName] = id.UserId;
            return new EmptyResult();
        }

        public static EmptyResult RemoveGenericID(PlayerRecord p, GenericServiceId id)
        {
            string held;
            if (!p.GenericIds.TryGetValue(id.ServiceName, out held) || held != id.UserId)
            {
                throw PlayFabServer.Error("IdentifierNotLinked", "That id is not linked to this player");
            }
            p.GenericIds.Remove(id.ServiceName);
            return new EmptyResult();
        }
    }
}
