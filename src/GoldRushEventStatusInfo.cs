using System.Collections.Generic;

public class GoldRushEventStatusInfo
{
    public string id;
    public int currentRound = 1;
    public bool finished;
    public List<GoldRushEventRoundStatusInfo> rounds = new List<GoldRushEventRoundStatusInfo>();
}
