namespace Dobble.Net
{
    public class LoginWithCustomIdParameter : NetParameter
    {
        public string customId = string.Empty;
        public bool createAccount;
    }

    public interface ILoginWithCustomIdAPI : INetGameAPI<LoginWithCustomIdParameter, LoginResult, NetError>
    {
    }
}
