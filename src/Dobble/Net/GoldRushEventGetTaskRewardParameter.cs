namespace Dobble.Net
{
    public class GoldRushEventGetTaskRewardParameter : NetParameter
    {
        public string eventId = string.Empty;
        public int round;
        public int task;
    }
}
