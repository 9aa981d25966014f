namespace Dobble.Net
{
    public class GetLoginRewardParameter : NetParameter
    {
    }

    public class GetLoginRewardResult : NetResult
    {
        public MailInfo mail;
        public long nextGetLoginRewardTimestamp;
    }

    public interface IGetLoginRewardAPI : INetGameAPI<GetLoginRewardParameter, GetLoginRewardResult, NetError>
    {
    }
}
