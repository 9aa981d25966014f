namespace Dobble.Net
{
    public class RemoveFriendParameter : NetParameter
    {
        public string userId = string.Empty;
    }

    public class RemoveFriendResult : NetResult
    {
    }

    public interface IRemoveFriendAPI : INetGameAPI<RemoveFriendParameter, RemoveFriendResult, NetError>
    {
    }
}
