using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetMailAttachmentsAPI : PlayFabAPI<GetMailAttachmentsParameter, GetMailAttachmentsResult>, IGetMailAttachmentsAPI
    {
        protected override void Run(GetMailAttachmentsParameter param, AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> async)
        {
            CloudScript(async, "getMailAttachments", ParameterHelper.ToParamData(param), (data, result) => DataModelHelper.GetMailAttachments(data, result.items, result.inventoryItems));
        }
    }
}
