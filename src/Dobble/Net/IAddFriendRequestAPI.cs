namespace Dobble.Net
{
    public class AddFriendRequestParameter : NetParameter
    {
        public string userId = string.Empty;
    }

    public class AddFriendRequestResult : NetResult
    {
    }

    public interface IAddFriendRequestAPI : INetGameAPI<AddFriendRequestParameter, AddFriendRequestResult, NetError>
    {
    }
}
