using System.Collections;
using System.Collections.Generic;
using Dobble.Net;

// The daily solo event: the time slot being played, the ranks to beat, the end of a daily solo battle and its reward.
public class DailySoloEventController : MonoSingleton<DailySoloEventController>
{
    public int dailySoloTimeSlot;
    public Dictionary<int, UserEventRankInfo> dailySoloUserRanksDic = new Dictionary<int, UserEventRankInfo>();
    // The player's place in the slot's ranking, null before their first score in it.
    public UserEventRankInfo userRankInfo;

    // The slot's ranking (the scores at its reward ranks and the player's place), then the mails, where an ended slot's reward comes.
    public IEnumerator StartRefreshInfo()
    {
        yield return StartCoroutine(RefreshDailySoloInfo(null));
        var async = NetworkManager.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(new GetMailListParameter());
        yield return async;
        if (!async.hasError)
        {
            foreach (var kv in async.result.mails)
            {
                UserProfile.current.gameInfo.mailInfos[kv.Key] = kv.Value;
            }
        }
    }

    // The score (null: none) goes to the slot's ranking; the answer brings the ranks back.
    private IEnumerator RefreshDailySoloInfo(int? score)
    {
        RefreshDailySoloInfoParameter param = new RefreshDailySoloInfoParameter();
        param.curDayID = dailySoloTimeSlot.ToString();
        param.score = score;
        DailySoloRewardTemplateInfo rewardInfo;
        if (EventDataManager.instance.TryGetDailySoloRewardInfo(dailySoloTimeSlot, out rewardInfo))
        {
            param.ranks.AddRange(rewardInfo.ranks);
        }
        var async = NetworkManager.instance.SendMessage<IRefreshDailySoloInfoAPI, RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>(param);
        yield return async;
        if (async.hasError)
        {
            Debugger.Log("<color=red>[DailySolo]refresh failed: " + async.error.message + "</color>");
            yield break;
        }
        dailySoloUserRanksDic.Clear();
        foreach (UserEventRankInfo rank in async.result.ranks)
        {
            if (rank != null)
            {
                dailySoloUserRanksDic[rank.rank] = rank;
            }
        }
        userRankInfo = async.result.userRank;
    }

    // A daily solo battle is over: its score goes to the slot's ranking, the day's missions count the play and the event screen shows the result.
    public IEnumerator FinishDailySoloProcess(GameResult gameResult, BattleData battleData)
    {
        GameDailySoloResult result = new GameDailySoloResult(gameResult);
        result.hasReachedReward = userRankInfo != null;
        result.yourOwnBestScore = userRankInfo != null ? userRankInfo.score : 0;
        result.scoreToBeat = GetScoreToBeat();
        yield return StartCoroutine(RefreshDailySoloInfo(gameResult.gameScoreResult.totalScore));
        List<string> messages = new List<string>();
        MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.play_x_times_daily_solo_event, DailyMissonController.ECompareType.None, 0, "-1", 1, messages);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(messages);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneEventDailySolo>("UISceneEventDailySolo").ShowResult(result);
    }

    // The score of the nearest reward rank above the player's (their own best at the top).
    private int GetScoreToBeat()
    {
        int myRank = userRankInfo != null ? userRankInfo.rank : int.MaxValue;
        int score = userRankInfo != null ? userRankInfo.score : 0;
        DailySoloRewardTemplateInfo rewardInfo;
        UserEventRankInfo rankInfo;
        if (EventDataManager.instance.TryGetDailySoloRewardInfo(dailySoloTimeSlot, out rewardInfo))
        {
            foreach (int rank in rewardInfo.ranks)
            {
                if (rank < myRank && dailySoloUserRanksDic.TryGetValue(rank, out rankInfo))
                {
                    score = rankInfo.score;
                }
            }
        }
        return score;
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
