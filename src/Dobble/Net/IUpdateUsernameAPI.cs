namespace Dobble.Net
{
    public class UpdateUsernameParameter : NetParameter
    {
        public string username;
    }

    public class UpdateUsernameResult : NetResult
    {
    }

    public interface IUpdateUsernameAPI : INetGameAPI<UpdateUsernameParameter, UpdateUsernameResult, NetError>
    {
    }
}
