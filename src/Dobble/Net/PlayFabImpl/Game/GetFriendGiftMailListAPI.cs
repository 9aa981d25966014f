using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetFriendGiftMailListAPI : PlayFabAPI<GetFriendGiftMailListParameter, GetFriendGiftMailListResult>, IGetFriendGiftMailListAPI
    {
        protected override void Run(GetFriendGiftMailListParameter param, AsyncResult<GetFriendGiftMailListParameter, GetFriendGiftMailListResult, NetError> async)
        {
            CloudScript(async, "getFriendGiftMailList", null, (data, result) => result.mails = Mails(data["mails"]));
        }
    }
}
