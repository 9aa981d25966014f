using System.Collections.Generic;

namespace Dobble.Net
{
    public class RemoveMailParameter : NetParameter
    {
        public List<string> mailIds = new List<string>();
    }

    public class RemoveMailResult : NetResult
    {
    }

    public interface IRemoveMailAPI : INetGameAPI<RemoveMailParameter, RemoveMailResult, NetError>
    {
    }
}
