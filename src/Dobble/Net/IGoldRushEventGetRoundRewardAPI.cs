using System.Collections.Generic;

namespace Dobble.Net
{
    public class GoldRushEventGetRoundRewardResult : NetResult
    {
        public MailInfo mail;
        public Dictionary<string, GoldRushEventStatusInfo> statuses = new Dictionary<string, GoldRushEventStatusInfo>();
    }

    public interface IGoldRushEventGetRoundRewardAPI : INetGameAPI<GoldRushEventGetRoundRewardParameter, GoldRushEventGetRoundRewardResult, NetError>
    {
    }
}
