using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetMailListParameter : NetParameter
    {
    }

    public class GetMailListResult : NetResult
    {
        public Dictionary<string, MailInfo> mails = new Dictionary<string, MailInfo>();
    }

    public interface IGetMailListAPI : INetGameAPI<GetMailListParameter, GetMailListResult, NetError>
    {
    }
}
