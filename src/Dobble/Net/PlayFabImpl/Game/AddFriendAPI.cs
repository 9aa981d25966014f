using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AddFriendAPI : PlayFabAPI<AddFriendParameter, Dobble.Net.AddFriendResult>, IAddFriendAPI
    {
        protected override void Run(AddFriendParameter param, AsyncResult<AddFriendParameter, Dobble.Net.AddFriendResult, NetError> async)
        {
            AddFriendRequest request = new AddFriendRequest();
            request.FriendPlayFabId = param.userId;
            Client<PlayFab.ClientModels.AddFriendResult>(async, (ok, error) => PlayFabClientAPI.AddFriend(request, ok, error), null);
        }
    }
}
