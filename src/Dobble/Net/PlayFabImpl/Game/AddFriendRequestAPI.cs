using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AddFriendRequestAPI : PlayFabAPI<AddFriendRequestParameter, AddFriendRequestResult>, IAddFriendRequestAPI
    {
        protected override void Run(AddFriendRequestParameter param, AsyncResult<AddFriendRequestParameter, AddFriendRequestResult, NetError> async)
        {
            CloudScript(async, "addFriendRequest", ParameterHelper.ToParamData(param), null);
        }
    }
}
