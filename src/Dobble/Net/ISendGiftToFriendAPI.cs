using System.Collections.Generic;

namespace Dobble.Net
{
    public class SendGiftToFriendParameter : NetParameter
    {
        public string userId = string.Empty;
    }

    public class SendGiftToFriendResult : NetResult
    {
        public GiftSendInfo sendInfo;
        public GiftReceiveInfo receiveInfo;
        public Dictionary<string, GiftSendRecordInfo> sendRecords;
    }

    public interface ISendGiftToFriendAPI : INetGameAPI<SendGiftToFriendParameter, SendGiftToFriendResult, NetError>
    {
    }
}
