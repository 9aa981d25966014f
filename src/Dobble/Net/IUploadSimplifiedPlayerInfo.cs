namespace Dobble.Net
{
    public class UploadSimplifiedPlayerInfoParameter : NetParameter
    {
        public string nickname = string.Empty;
        public string iconId = string.Empty;
    }

    public class UploadSimplifiedPlayerInfoResult : NetResult
    {
    }

    public interface IUploadSimplifiedPlayerInfo : INetGameAPI<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult, NetError>
    {
    }
}
