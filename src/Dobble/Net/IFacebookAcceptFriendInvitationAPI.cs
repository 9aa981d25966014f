namespace Dobble.Net
{
    public class FacebookAcceptFriendInvitationParameter : NetParameter
    {
        public string senderId = string.Empty;
        public string recipientId = string.Empty;
    }

    public class FacebookAcceptFriendInvitationResult : NetResult
    {
    }

    public interface IFacebookAcceptFriendInvitationAPI : INetGameAPI<FacebookAcceptFriendInvitationParameter, FacebookAcceptFriendInvitationResult, NetError>
    {
    }
}
