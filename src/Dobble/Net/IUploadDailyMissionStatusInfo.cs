namespace Dobble.Net
{
    public class UploadDailyMissionStatusParameter : NetParameter
    {
        public DailyMissionsStatus dailyMissionStatus;
    }

    public class UploadDailyMissionStatusResult : NetResult
    {
    }

    public interface IUploadDailyMissionStatusInfo : INetGameAPI<UploadDailyMissionStatusParameter, UploadDailyMissionStatusResult, NetError>
    {
    }
}
