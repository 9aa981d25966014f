using System.Collections;
using System.Collections.Generic;

namespace Dobble.Net
{
    public class LoginResult : NetResult
    {
        public string id;
        public string accessToken;
        public AccountInfo accountInfo;
        public Dictionary<string, ServerRedirectInfo> serverRedirectInfos;
        public string appVersion;
        public string appUrl;
        public string appRateUrl;
        public Dictionary<string, string> cndConfigInfo;
        public Hashtable data;
    }
}
