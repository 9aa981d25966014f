namespace Dobble.Net
{
    public class AddFriendParameter : NetParameter
    {
        public string userId = string.Empty;
    }

    public class AddFriendResult : NetResult
    {
    }

    public interface IAddFriendAPI : INetGameAPI<AddFriendParameter, AddFriendResult, NetError>
    {
    }
}
