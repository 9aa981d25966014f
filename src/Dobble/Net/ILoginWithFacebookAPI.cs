namespace Dobble.Net
{
    public interface ILoginWithFacebookAPI : INetGameAPI<LoginWithFacebookParameter, LoginResult, NetError>
    {
    }
}
