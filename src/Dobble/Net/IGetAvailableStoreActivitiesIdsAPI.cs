using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetStoreActivitiesParameter : NetParameter
    {
    }

    public class GetStoreActivitiesResult : NetResult
    {
        public List<string> ListStoreActivities = new List<string>();
    }

    public interface IGetAvailableStoreActivitiesIdsAPI : INetGameAPI<GetStoreActivitiesParameter, GetStoreActivitiesResult, NetError>
    {
    }
}
