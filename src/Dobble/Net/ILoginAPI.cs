namespace Dobble.Net
{
    public interface ILoginAPI : INetGameAPI<LoginParameter, LoginResult, NetError>
    {
    }
}
