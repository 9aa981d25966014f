using System.Collections.Generic;

namespace Dobble.Net
{
    public class SocialFollowGetStatusesParameter : NetParameter
    {
    }

    public class SocialFollowGetStatusesResult : NetResult
    {
        public Dictionary<string, bool> statuses;
    }

    public interface ISocialFollowGetStatusesAPI : INetGameAPI<SocialFollowGetStatusesParameter, SocialFollowGetStatusesResult, NetError>
    {
    }
}
