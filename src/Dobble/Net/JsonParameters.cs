/*
 * Plain data classes deriving from NetParameter, each holding one request's fields with default
 * values and no behaviour of their own.
 */
namespace Dobble.Net
{
    public class GetDailySoloRanksParameter : NetParameter
    {
        /// <summary>
        /// Defaults are startRank 1 and count 10; the four ladder classes below repeat this pair
        /// with the same defaults.
        /// </summary>
        public int startRank = 1;
        public int count = 10;
    }

    public class GetDuelPointLadderParameter : NetParameter
    {
        public int startRank = 1;
        public int count = 10;
    }

    public class GetGoldLadderParameter : NetParameter
    {
        public int startRank = 1;
        public int count = 10;
    }

    public class GetMMRLadderParameter : NetParameter
    {
        public int startRank = 1;
        public int count = 10;
    }

    public class GetSilverLadderParameter : NetParameter
    {
        public int startRank = 1;
        public int count = 10;
    }

    public class LoginWithFacebookParameter : NetParameter
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string facebookToken = string.Empty;
        /// <summary>
        /// All three flags start false unless set.
        /// </summary>
        public bool createAccount = false;
        public bool getServerInfo = false;
        public bool getCndConfigInfo = false;
    }

    public class OpenRewardBoxParameter : NetParameter
    {
        /// <summary>
        /// Both fields start as empty strings, not null.
        /// </summary>
        public string id = string.Empty;
        public string uid = string.Empty;
    }
}
