using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetFriendGiftMailListParameter : NetParameter
    {
    }

    public class GetFriendGiftMailListResult : NetResult
    {
        public Dictionary<string, MailInfo> mails = new Dictionary<string, MailInfo>();
    }

    public interface IGetFriendGiftMailListAPI : INetGameAPI<GetFriendGiftMailListParameter, GetFriendGiftMailListResult, NetError>
    {
    }
}
