namespace Dobble.Net
{
    public class UploadInvitorIdParameter : NetParameter
    {
        public string inviterId = string.Empty;
    }

    public class UploadInvitorIdResult : NetResult
    {
    }

    public interface IUploadInvitorIdAPI : INetGameAPI<UploadInvitorIdParameter, UploadInvitorIdResult, NetError>
    {
    }
}
