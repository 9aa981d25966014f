namespace Dobble.Net
{
    public class UploadTitleDisplayNameParameter : NetParameter
    {
        public string displayName = string.Empty;
    }

    public class UploadTitleDisplayNameResult : NetResult
    {
    }

    public interface IUploadTitleDisplayName : INetGameAPI<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError>
    {
    }
}
