using System.Collections;
using System.Collections.Generic;
using Dobble.Net;

// The daily solo event: the time slot being played, the ranks to beat, the end of a daily solo battle and its reward.
public class DailySoloEventController : MonoSingleton<DailySoloEventController>
{
    public int dailySoloTimeSlot;
    public Dictionary<int, UserEventRankInfo> dailySoloUserRanksDic = new Dictionary<int, UserEventRankInfo>();

    // A daily solo battle is over: its score goes to the slot's ranking and the day's missions count the play.
    public IEnumerator FinishDailySoloProcess(GameResult gameResult, BattleData battleData)
    {
        RefreshDailySoloInfoParameter param = new RefreshDailySoloInfoParameter();
        param.curDayID = dailySoloTimeSlot.ToString();
        param.score = gameResult.gameScoreResult.totalScore;
        var async = NetworkManager.instance.SendMessage<IRefreshDailySoloInfoAPI, RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>(param);
        yield return async;
        if (async.hasError)
        {
            Debugger.Log("<color=red>[DailySolo]score upload failed: " + async.error.message + "</color>");
            yield break;
        }
        List<string> messages = new List<string>();
        MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.play_x_times_daily_solo_event, DailyMissonController.ECompareType.None, 0, "-1", 1, messages);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(messages);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
    }

    // Collects a daily solo reward mail; a box reward opens.
    public IEnumerator StartGetReward(MailInfo mailInfo, bool isBox, UIControlBox.EBoxType boxType)
    {
        GetMailAttachmentsParameter param = new GetMailAttachmentsParameter();
        param.mailIds.Add(mailInfo.uniqueKey);
        var async = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(param);
        yield return async;
        if (async.hasError)
        {
            yield break;
        }
        mailInfo.picked = true;
        UserProfileManager.instance.UpdateItems(async.result.items);
        UserProfileManager.instance.UpdateInventory(async.result.inventoryItems);
        UserProfileManager.instance.Save();
        UIHintController.instance.SetHint(UIHintController.EEventHint.DailySoloReward, false);
        if (isBox)
        {
            UISceneOpenBox openBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
            openBox.BoxType = UISceneOpenBox.EBoxType.DailySoloEventBox;
            openBox.Init(mailInfo.attachements, boxType);
        }
    }
}
