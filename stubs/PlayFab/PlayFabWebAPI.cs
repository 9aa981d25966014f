// Stands in for PlayFab's web API (the HTTPS endpoint the game posts to directly): the same answers as the client
// API, but signing in does not change the client's session and the other calls act with the session ticket given.
using System;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    public static class PlayFabWebAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.CustomID(request), resultCallback, errorCallback, null);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.Facebook(request), resultCallback, errorCallback, null);
        }

        public static void AddGenericID(string sessionTicket, AddGenericIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.AddGenericID(PlayFabServer.Player(sessionTicket), request.GenericId), resultCallback, errorCallback, null);
        }

        public static void RemoveGenericID(string sessionTicket, RemoveGenericIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.RemoveGenericID(PlayFabServer.Player(sessionTicket), request.GenericId), resultCallback, errorCallback, null);
        }

        public static void UnlinkCustomID(string sessionTicket, UnlinkCustomIDRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.UnlinkCustomID(PlayFabServer.Player(sessionTicket), request), resultCallback, errorCallback, null);
        }

        public static void UnlinkFacebookAccount(string sessionTicket, UnlinkFacebookAccountRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabClientAPI.Call(() => Logins.UnlinkFacebook(PlayFabServer.Player(sessionTicket)), resultCallback, errorCallback, null);
        }
    }
}
