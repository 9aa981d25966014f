namespace Dobble.Net
{
    public class AccountInfo
    {
        public string userId = string.Empty;
        public string userName = string.Empty;
        public string nickName = string.Empty;
        public string deviceId = string.Empty;
        public string deviceName = string.Empty;
        public string playrealId = string.Empty;
        public string playrealName = string.Empty;
        public string facebookId = string.Empty;
        public string facebookName = string.Empty;
        public string inviterId = string.Empty;
        public bool isNew;
        public bool initialized;

        // The account service's other name (WelviNor) for the same ids.
        public string welvinorId { get { return playrealId; } set { playrealId = value; } }
        public string welvinorName { get { return playrealName; } set { playrealName = value; } }
    }
}
