using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class ConfirmMakeFriendAPI : PlayFabAPI<ConfirmMakeFriendParameter, ConfirmMakeFriendResult>, IConfirmMakeFriendAPI
    {
        protected override void Run(ConfirmMakeFriendParameter param, AsyncResult<ConfirmMakeFriendParameter, ConfirmMakeFriendResult, NetError> async)
        {
            CloudScript(async, "confirmMakeFriend", ParameterHelper.ToParamData(param), null);
        }
    }
}
