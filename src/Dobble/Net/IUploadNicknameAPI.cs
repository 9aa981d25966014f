namespace Dobble.Net
{
    public class UploadNicknameParameter : NetParameter
    {
        public string nickname = string.Empty;
    }

    public class UploadNicknameResult : NetResult
    {
    }

    public interface IUploadNicknameAPI : INetGameAPI<UploadNicknameParameter, UploadNicknameResult, NetError>
    {
    }
}
