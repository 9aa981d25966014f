using System;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    // PlayFab client calls made outside the server API classes, with their failures logged under the caller's name.
    public static class SafePlayFabClientAPI
    {
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, string apiName)
        {
            PlayFabClientAPI.UpdateUserData(request, resultCallback, (PlayFabError error) =>
            {
                Debugger.Log(string.Format("<color=red>{0} UpdateUserData failed: {1}</color>", apiName ?? "UpdateUserData", error));
                if (errorCallback != null)
                {
                    errorCallback(error);
                }
            });
        }
    }
}
