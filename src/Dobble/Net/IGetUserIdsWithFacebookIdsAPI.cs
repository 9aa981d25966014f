using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetUserIdsWithFacebookIdsParameter : NetParameter
    {
        public List<string> facebookIds = new List<string>();
    }

    public class GetUserIdsWithFacebookIdsResult : NetResult
    {
        public List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
    }

    public interface IGetUserIdsWithFacebookIdsAPI : INetGameAPI<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult, NetError>
    {
    }
}
