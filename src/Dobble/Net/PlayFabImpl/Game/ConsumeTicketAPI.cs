using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class ConsumeTicketAPI : PlayFabAPI<ConsumeTicketParameter, ConsumeTicketResult>, IConsumeTicketAPI
    {
        protected override void Run(ConsumeTicketParameter param, AsyncResult<ConsumeTicketParameter, ConsumeTicketResult, NetError> async)
        {
            CloudScript(async, "consumeTicket", null, null);
        }
    }
}
