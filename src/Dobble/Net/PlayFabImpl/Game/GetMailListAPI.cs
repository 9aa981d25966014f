using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetMailListAPI : PlayFabAPI<GetMailListParameter, GetMailListResult>, IGetMailListAPI
    {
        protected override void Run(GetMailListParameter param, AsyncResult<GetMailListParameter, GetMailListResult, NetError> async)
        {
            CloudScript(async, "getMailList", null, (data, result) => result.mails = Mails(data["mails"]));
        }
    }
}
