namespace Dobble.Net
{
    public class GetPVEMissionRewardsParameter : NetParameter
    {
        public string chapterId = string.Empty;
        public string levelId = string.Empty;
        public string missionId = string.Empty;
    }

    public class GetPVEMissionRewardsResult : NetResult
    {
        public MailInfo mail;
    }

    public interface IGetPVEMissionRewardsAPI : INetGameAPI<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult, NetError>
    {
    }
}
