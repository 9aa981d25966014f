// Stand-in for the Adjust SDK (com.adjust.sdk): events are logged and go nowhere.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        private readonly string m_Token;
        private string m_Revenue = string.Empty;

        public AdjustEvent(string eventToken)
        {
            m_Token = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            m_Revenue = " revenue " + amount + " " + currency;
        }

        public override string ToString()
        {
            return m_Token + m_Revenue;
        }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            UnityEngine.Debug.Log("[Adjust] trackEvent " + adjustEvent);
        }
    }
}
