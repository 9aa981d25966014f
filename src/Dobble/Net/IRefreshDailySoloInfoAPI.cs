using System.Collections.Generic;

namespace Dobble.Net
{
    public class RefreshDailySoloInfoParameter : NetParameter
    {
        public string curDayID = string.Empty;
        public int? score;
        public List<int> ranks = new List<int>();
    }

    public class RefreshDailySoloInfoResult : NetResult
    {
        public string day;
        public List<UserEventRankInfo> ranks = new List<UserEventRankInfo>();
        public UserEventRankInfo userRank;
    }

    public interface IRefreshDailySoloInfoAPI : INetGameAPI<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult, NetError>
    {
    }
}
