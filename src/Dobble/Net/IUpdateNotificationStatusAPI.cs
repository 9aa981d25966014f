namespace Dobble.Net
{
    public class UpdateNotificationStatusParameter : NetParameter
    {
        public string targetId = string.Empty;
    }

    public interface IUpdateNotificationStatusAPI : INetGameAPI<UpdateNotificationStatusParameter, NetResult, NetError>
    {
    }
}
