using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SendGiftToFriendAPI : PlayFabAPI<SendGiftToFriendParameter, SendGiftToFriendResult>, ISendGiftToFriendAPI
    {
        protected override void Run(SendGiftToFriendParameter param, AsyncResult<SendGiftToFriendParameter, SendGiftToFriendResult, NetError> async)
        {
            CloudScript(async, "sendGiftToFriend", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.sendInfo = DataModelHelper.ToGiftSendInfo(null, data["sendInfo"]);
                result.receiveInfo = DataModelHelper.ToGiftReceiveInfo(null, data["receiveInfo"]);
                result.sendRecords = DataModelHelper.ToGiftSendRecordInfoDictionary(null, data["sendRecords"]);
            });
        }
    }
}
