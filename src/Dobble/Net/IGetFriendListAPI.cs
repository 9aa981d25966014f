using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetFriendListParameter : NetParameter
    {
    }

    public class GetFriendListResult : NetResult
    {
        public List<string> friends = new List<string>();
    }

    public interface IGetFriendListAPI : INetGameAPI<GetFriendListParameter, GetFriendListResult, NetError>
    {
    }
}
