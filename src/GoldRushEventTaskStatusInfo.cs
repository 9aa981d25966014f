public class GoldRushEventTaskStatusInfo
{
    public int round;
    public int task;
    public int progress;
    public bool finished;
    public bool gotReward;
}
