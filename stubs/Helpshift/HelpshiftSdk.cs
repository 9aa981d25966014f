// Stand-in for the Helpshift support SDK: keeps the user id and logs the screens asked for; shows nothing.
namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk s_instance;

        public string userIdentifier { get; private set; }

        public static HelpshiftSdk getInstance()
        {
            if (s_instance == null) s_instance = new HelpshiftSdk();
            return s_instance;
        }

        public void setUserIdentifier(string identifier)
        {
            userIdentifier = identifier;
        }

        public void showConversation()
        {
            UnityEngine.Debug.Log("[Helpshift] showConversation for " + userIdentifier);
        }

        public void showFAQs()
        {
            UnityEngine.Debug.Log("[Helpshift] showFAQs for " + userIdentifier);
        }
    }
}
