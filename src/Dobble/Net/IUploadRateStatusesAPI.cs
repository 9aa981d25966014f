using System.Collections.Generic;

namespace Dobble.Net
{
    public class UploadRateStatusesParameter : NetParameter
    {
        public Dictionary<string, RateStatusInfo> statuses;
    }

    public class UploadRateStatusesResult : NetResult
    {
    }

    public interface IUploadRateStatusesAPI : INetGameAPI<UploadRateStatusesParameter, UploadRateStatusesResult, NetError>
    {
    }
}
