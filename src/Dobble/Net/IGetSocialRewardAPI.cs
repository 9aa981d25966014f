namespace Dobble.Net
{
    public class GetSocialRewardParameter : NetParameter
    {
        public string socialId = string.Empty;
    }

    public class GetSocialRewardResult : NetResult
    {
        public MailInfo mail;
    }

    public interface IGetSocialRewardAPI : INetGameAPI<GetSocialRewardParameter, GetSocialRewardResult, NetError>
    {
    }
}
