using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class LinkCustomIdAPI : PlayFabAPI<LinkCustomIdParameter, LinkCustomIdResult>, ILinkCustomIdAPI
    {
        protected override void Run(LinkCustomIdParameter param, AsyncResult<LinkCustomIdParameter, LinkCustomIdResult, NetError> async)
        {
            LinkCustomIDRequest request = new LinkCustomIDRequest();
            request.CustomId = param.customId;
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.LinkCustomID(request, ok, error), null);
        }
    }
}
