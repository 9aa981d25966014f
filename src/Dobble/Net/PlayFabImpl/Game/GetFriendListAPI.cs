using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetFriendListAPI : PlayFabAPI<GetFriendListParameter, GetFriendListResult>, IGetFriendListAPI
    {
        protected override void Run(GetFriendListParameter param, AsyncResult<GetFriendListParameter, GetFriendListResult, NetError> async)
        {
            Client<GetFriendsListResult>(async, (ok, error) => PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), ok, error), (answer, result) =>
            {
                foreach (FriendInfo friend in answer.Friends)
                {
                    result.friends.Add(friend.FriendPlayFabId);
                }
            });
        }
    }
}
