using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class FacebookAcceptFriendInvitationAPI : PlayFabAPI<FacebookAcceptFriendInvitationParameter, FacebookAcceptFriendInvitationResult>, IFacebookAcceptFriendInvitationAPI
    {
        protected override void Run(FacebookAcceptFriendInvitationParameter param, AsyncResult<FacebookAcceptFriendInvitationParameter, FacebookAcceptFriendInvitationResult, NetError> async)
        {
            CloudScript(async, "facebookAcceptFriendInvitation", ParameterHelper.ToParamData(param), null);
        }
    }
}
