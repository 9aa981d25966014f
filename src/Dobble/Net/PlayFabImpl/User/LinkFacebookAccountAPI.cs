using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LinkFacebookAccountAPI : PlayFabAPI<LinkFacebookAccountParameter, LinkFacebookAccountResult>, ILinkFacebookAccountAPI
    {
        protected override void Run(LinkFacebookAccountParameter param, AsyncResult<LinkFacebookAccountParameter, LinkFacebookAccountResult, NetError> async)
        {
            CloudScript(async, "linkFacebookAccount", Args("facebookToken", param.facebookToken), null);
        }
    }
}
