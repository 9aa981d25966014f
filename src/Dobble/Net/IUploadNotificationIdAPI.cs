namespace Dobble.Net
{
    public interface IUploadNotificationIdAPI : INetGameAPI<NetParameter, NetResult, NetError>
    {
    }
}
