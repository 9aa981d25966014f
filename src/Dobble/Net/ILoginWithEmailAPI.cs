namespace Dobble.Net
{
    public class LoginWithEmailParameter : NetParameter
    {
        public string email = string.Empty;
        public string password = string.Empty;
    }

    public interface ILoginWithEmailAPI : INetGameAPI<LoginWithEmailParameter, LoginResult, NetError>
    {
    }
}
