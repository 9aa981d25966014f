namespace Dobble.Net
{
    public class GoldRushEventGetRoundRewardParameter : NetParameter
    {
        public string eventId = string.Empty;
        public int round;
    }
}
