using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetFriendGiftRecordParameter : NetParameter
    {
    }

    public class GetFriendGiftRecordResult : NetResult
    {
        public GiftSendInfo sendInfo;
        public GiftReceiveInfo receiveInfo;
        public Dictionary<string, GiftSendRecordInfo> sendRecords;
    }

    public interface IGetFriendGiftRecordAPI : INetGameAPI<GetFriendGiftRecordParameter, GetFriendGiftRecordResult, NetError>
    {
    }
}
