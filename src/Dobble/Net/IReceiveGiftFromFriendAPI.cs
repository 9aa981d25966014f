using System.Collections.Generic;

namespace Dobble.Net
{
    public class ReceiveGiftFromFriendParameter : NetParameter
    {
        public string userId = string.Empty;
    }

    public class ReceiveGiftFromFriendResult : NetResult
    {
        public GiftSendInfo sendInfo;
        public GiftReceiveInfo receiveInfo;
        public Dictionary<string, GiftSendRecordInfo> sendRecords;
    }

    public interface IReceiveGiftFromFriendAPI : INetGameAPI<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult, NetError>
    {
    }
}
