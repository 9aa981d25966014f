using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class ReceiveGiftFromFriendAPI : PlayFabAPI<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult>, IReceiveGiftFromFriendAPI
    {
        protected override void Run(ReceiveGiftFromFriendParameter param, AsyncResult<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult, NetError> async)
        {
            CloudScript(async, "receiveGiftFromFriend", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.sendInfo = DataModelHelper.ToGiftSendInfo(null, data["sendInfo"]);
                result.receiveInfo = DataModelHelper.ToGiftReceiveInfo(null, data["receiveInfo"]);
                result.sendRecords = DataModelHelper.ToGiftSendRecordInfoDictionary(null, data["sendRecords"]);
            });
        }
    }
}
