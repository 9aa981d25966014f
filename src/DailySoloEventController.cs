using System.Collections;
using System.Collections.Generic;

// The daily solo event: the time slot being played, the ranks to beat, the end of a daily solo battle and its reward.
public class DailySoloEventController : MonoSingleton<DailySoloEventController>
{
    public int dailySoloTimeSlot;
    public Dictionary<int, UserEventRankInfo> dailySoloUserRanksDic = new Dictionary<int, UserEventRankInfo>();

    public IEnumerator FinishDailySoloProcess(GameResult gameResult, BattleData battleData)
    {
        yield break;
    }

    public IEnumerator StartGetReward(MailInfo mailInfo, bool isBox, UIControlBox.EBoxType boxType)
    {
        yield break;
    }
}
