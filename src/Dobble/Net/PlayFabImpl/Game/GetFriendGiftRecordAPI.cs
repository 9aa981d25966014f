using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetFriendGiftRecordAPI : PlayFabAPI<GetFriendGiftRecordParameter, GetFriendGiftRecordResult>, IGetFriendGiftRecordAPI
    {
        protected override void Run(GetFriendGiftRecordParameter param, AsyncResult<GetFriendGiftRecordParameter, GetFriendGiftRecordResult, NetError> async)
        {
            CloudScript(async, "getFriendGiftRecord", null, (data, result) =>
            {
                result.sendInfo = DataModelHelper.ToGiftSendInfo(null, data["sendInfo"]);
                result.receiveInfo = DataModelHelper.ToGiftReceiveInfo(null, data["receiveInfo"]);
                result.sendRecords = DataModelHelper.ToGiftSendRecordInfoDictionary(null, data["sendRecords"]);
            });
        }
    }
}
