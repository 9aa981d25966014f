using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.User
{
    public class UnlinkFacebookAccountAPI : PlayFabAPI<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult>, IUnlinkFacebookAccountAPI
    {
        protected override void Run(UnlinkFacebookAccountParameter param, AsyncResult<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError> async)
        {
            Client<EmptyResult>(async, (ok, error) => PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), ok, error), null);
        }
    }
}
