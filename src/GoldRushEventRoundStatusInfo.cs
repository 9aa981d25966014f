using System.Collections.Generic;

public class GoldRushEventRoundStatusInfo
{
    public int round;
    public bool finished;
    public bool gotReward;
    public List<GoldRushEventTaskStatusInfo> tasks = new List<GoldRushEventTaskStatusInfo>();
}
