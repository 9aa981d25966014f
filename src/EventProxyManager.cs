using System.Collections;
using System.Collections.Generic;
using Dobble.Net;

// The events' server facade: gold rush status, task rewards and round rewards.
public class EventProxyManager : MonoSingleton<EventProxyManager>
{
    public event Callback<Dictionary<string, GoldRushEventStatusInfo>> onFinishGetStatus;
    public event Callback<List<ItemInfo>, Dictionary<string, GoldRushEventStatusInfo>> onFinishGetActionReward;
    public event Callback<MailInfo, Dictionary<string, GoldRushEventStatusInfo>> onFinishGetRoundReward;

    public IEnumerator StartGetGRStatus()
    {
        var async = NetworkManager.instance.SendMessage<IGoldRushEventGetStatusAPI, GoldRushEventGetStatusParameter, GoldRushEventGetStatusResult>(new GoldRushEventGetStatusParameter());
        yield return async;
        if (async.hasError)
        {
            Debugger.Log("<color=red>[GOLD RUSH]get status failed: " + async.error.message + "</color>");
            yield break;
        }
        if (onFinishGetStatus != null)
        {
            onFinishGetStatus(async.result.statuses);
        }
    }

    public IEnumerator StartGetGRActionReward(string eventId, int round, int task)
    {
        GoldRushEventGetTaskRewardParameter param = new GoldRushEventGetTaskRewardParameter();
        param.eventId = eventId;
        param.round = round;
        param.task = task;
        var async = NetworkManager.instance.SendMessage<IGoldRushEventGetTaskRewardAPI, GoldRushEventGetTaskRewardParameter, GoldRushEventGetTaskRewardResult>(param);
        yield return async;
        if (async.hasError)
        {
            Debugger.Log("<color=red>[GOLD RUSH]get task reward failed: " + async.error.message + "</color>");
            yield break;
        }
        if (onFinishGetActionReward != null)
        {
            onFinishGetActionReward(async.result.items, async.result.statuses);
        }
    }

    public IEnumerator StartGetGRRoundReward(string eventId, int round)
    {
        GoldRushEventGetRoundRewardParameter param = new GoldRushEventGetRoundRewardParameter();
        param.eventId = eventId;
        param.round = round;
        var async = NetworkManager.instance.SendMessage<IGoldRushEventGetRoundRewardAPI, GoldRushEventGetRoundRewardParameter, GoldRushEventGetRoundRewardResult>(param);
        yield return async;
        if (async.hasError)
        {
            Debugger.Log("<color=red>[GOLD RUSH]get round reward failed: " + async.error.message + "</color>");
            yield break;
        }
        if (onFinishGetRoundReward != null)
        {
            onFinishGetRoundReward(async.result.mail, async.result.statuses);
        }
    }
}
