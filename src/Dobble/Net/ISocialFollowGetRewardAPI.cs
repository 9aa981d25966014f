using System.Collections.Generic;

namespace Dobble.Net
{
    public class SocialFollowGetRewardParameter : NetParameter
    {
        public string socialId = string.Empty;
    }

    public class SocialFollowGetRewardResult : NetResult
    {
        public List<ItemInfo> items = new List<ItemInfo>();
        public Dictionary<string, bool> statuses;
    }

    public interface ISocialFollowGetRewardAPI : INetGameAPI<SocialFollowGetRewardParameter, SocialFollowGetRewardResult, NetError>
    {
    }
}
