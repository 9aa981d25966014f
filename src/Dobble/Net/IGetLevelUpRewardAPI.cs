namespace Dobble.Net
{
    public class GetLevelUpRewardParameter : NetParameter
    {
    }

    public class GetLevelUpRewardResult : NetResult
    {
        public int level;
        public MailInfo mail;
    }

    public interface IGetLevelUpRewardAPI : INetGameAPI<GetLevelUpRewardParameter, GetLevelUpRewardResult, NetError>
    {
    }
}
