using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetDailyMissionRewardParameter : NetParameter
    {
        public string MissionID = string.Empty;
        public List<ItemInfo> rewardItems = new List<ItemInfo>();
        public bool isProgressReward;
    }

    public class GetDailyMissionRewardResult : NetResult
    {
        public MailInfo mailInfo;
        public DailyMissionsStatus status;
    }

    public interface IGetDailyMissionRewardAPI : INetGameAPI<GetDailyMissionRewardParameter, GetDailyMissionRewardResult, NetError>
    {
    }
}
