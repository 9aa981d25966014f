using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class RemoveFriendAPI : PlayFabAPI<RemoveFriendParameter, RemoveFriendResult>, IRemoveFriendAPI
    {
        protected override void Run(RemoveFriendParameter param, AsyncResult<RemoveFriendParameter, RemoveFriendResult, NetError> async)
        {
            CloudScript(async, "removeFriend", ParameterHelper.ToParamData(param), null);
        }
    }
}
