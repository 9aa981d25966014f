using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetUserIdsWithGenericIdsParameter : NetParameter
    {
        public List<string> genericIds = new List<string>();
        public string serviceName = string.Empty;
    }

    public class GetUserIdsWithGenericIdsResult : NetResult
    {
        public List<string> ids = new List<string>();
    }

    public interface IGetUserIdsWithGenericIdsAPI : INetGameAPI<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError>
    {
    }
}
