namespace Dobble.Net
{
    public class RegisterParameter : NetParameter
    {
        public string username = string.Empty;
        public string password = string.Empty;
        public string email = string.Empty;
    }

    public class RegisterResult : NetResult
    {
        public string id;
    }

    public interface IRegisterAPI : INetGameAPI<RegisterParameter, RegisterResult, NetError>
    {
    }
}
