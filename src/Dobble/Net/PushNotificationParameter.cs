using System.Collections.Generic;

namespace Dobble.Net
{
    public class PushNotificationParameter : NetParameter
    {
        public string targetId = string.Empty;
        public Dictionary<string, string> language2Message = new Dictionary<string, string>();
        public string addtionalData = string.Empty;
    }
}
