namespace Dobble.Net
{
    public class GetAccountInfoParameter : NetParameter
    {
        public string userId = string.Empty;
        public string nickName = string.Empty;
        public string username = string.Empty;
    }

    public class GetAccountInfoResult : NetResult
    {
        public AccountInfo accountInfo;
    }

    public interface IGetAccountInfoAPI : INetGameAPI<GetAccountInfoParameter, GetAccountInfoResult, NetError>
    {
    }
}
