namespace Dobble.Net
{
    public class ConfirmMakeFriendParameter : NetParameter
    {
        public string userId = string.Empty;
        public bool agree;
    }

    public class ConfirmMakeFriendResult : NetResult
    {
    }

    public interface IConfirmMakeFriendAPI : INetGameAPI<ConfirmMakeFriendParameter, ConfirmMakeFriendResult, NetError>
    {
    }
}
