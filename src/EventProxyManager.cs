using System.Collections;
using System.Collections.Generic;

// The events' server facade: gold rush status, task rewards and round rewards.
public class EventProxyManager : MonoSingleton<EventProxyManager>
{
    public event Callback<Dictionary<string, GoldRushEventStatusInfo>> onFinishGetStatus;
    public event Callback<List<ItemInfo>, Dictionary<string, GoldRushEventStatusInfo>> onFinishGetActionReward;
    public event Callback<MailInfo, Dictionary<string, GoldRushEventStatusInfo>> onFinishGetRoundReward;

    public IEnumerator StartGetGRStatus()
    {
        yield break;
    }

    public IEnumerator StartGetGRActionReward(string eventId, int round, int task)
    {
        yield break;
    }

    public IEnumerator StartGetGRRoundReward(string eventId, int round)
    {
        yield break;
    }
}
