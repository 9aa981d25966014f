/*
 * Runs the duel flow: it refreshes duel data and mail from the server, starts battles against
 * players, bots or the tutorial, reports scores, claims mail rewards and shows the result dialog.
 * A battle goes StartPVPBattle → StartBattle, which stores the battle in _info and _data and
 * subscribes OnGameFinished. OnGameFinished then takes one of three paths: the attacker path
 * (StartChallenge), the defender path (FinishChallenge) or the bot path (EndBotBattle). Each path
 * ends by showing the result dialog, whose buttons call OnClickOkDuelResult or
 * OnClickRematchDuelResult. _info, _battleStart and _goDialogDuelReward are shared across these
 * coroutines. RefreshDuelInfo runs the mail-reward pass and the battle-data pass side by side, and
 * the flag _isGetRewardMailFinish joins them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Dobble.Net;
using LitJson;
using UnityEngine;

/// <summary>
/// Single shared component. Every network step below is a coroutine started on it, so the steps run
/// only while its GameObject is active.
/// </summary>
public class PVPManager : MonoSingleton<PVPManager>
{
    /// <summary>
    /// Localization keys passed to LocalizationManager.Get to build the loading overlay's progress
    /// text.
    /// </summary>
    public const string LOC_GETMAIL = "LOC_NOT_MAILLIST";
    public const string LOC_GETREWARD = "LOC_NOT_GETREWARD";
    public const string LOC_GETBATTLEINFO = "LOC_NOT_BATTLEINFO";
    public const string LOC_STARTBATTLE = "LOC_NOT_STARTBATTLE";
    public const string LOC_FINISHBATTLE = "LOC_NOT_BATTLEEND";
    public const string LOC_MATCHING = "LOC_NOT_MATCHING";
    public const string LOC_GETRANKDATA = "LOC_NOT_RANKDATA";
    public const string LOC_LOADMORE = "LOC_NOT_LOADMORE";
    public const string BOT_BATTLE_ID = "BOT001";

    /// <summary>
    /// Resources path of the weekly result dialog prefab that StartRefreshReward instantiates.
    /// </summary>
    private const string UI_DIALOG_DUEL_REWARD = "UIDialogDuelReward";
    

    #region params_all
    /// <summary>
    /// Battle configuration looked up by game id in StartBattle or StartTutorialBattleProc. Its
    /// theme fields are then overwritten from the theme table, and it is handed to BattleManager as
    /// battleData.
    /// </summary>
    private BattleData _data;

    /// <summary>
    /// Last GameResult received by OnGameFinished or OnTutorialBattleFinish.
    /// </summary>
    private GameResult _result;

    /// <summary>
    /// The battle in progress. StartBattle or StartTutorialBattleProc sets it, and
    /// SendStartChallenge replaces it with the server's battle. The finish steps write scores,
    /// winner and rewards into it, and a rematch is built from it.
    /// </summary>
    public PVPBattleInfo _info;

    /// <summary>
    /// Non-null only for a battle started with a BotInfo. OnGameFinished uses it to pick the bot
    /// path, and the bot's stored score for the game becomes the defender score.
    /// </summary>
    private BotInfo _botInfo;

    /// <summary>
    /// Set to Bot by BotMatch before the bot match request starts.
    /// </summary>
    public ERivalMatchType currRivalMatchType;
    /// <summary>
    /// Weekly result dialog created by StartRefreshReward. StartGetPVPReward destroys it before
    /// opening the reward box.
    /// </summary>
    private GameObject _goDialogDuelReward;
    /// <summary>
    /// True from the moment StartBattle begins until OnGameFinished runs. A second StartBattle call
    /// returns at once while it is true, and OnGameFinished ignores a finish that arrives while it
    /// is false.
    /// </summary>
    public bool _battleStart = false;
    #endregion

    #region event_handle

    /// <summary>
    /// Raised by StartRefreshDuelInfo after the battle-data request, on both success and error, so
    /// listeners can redraw even when the request fails.
    /// </summary>
    public event Callback onFinishRefreshDuelInfo;

	public event Callback<bool, string, string, int, int> onFinishWorldMatch;

	public event Callback<bool> onFinishGetFriends;

    /// <summary>
    /// Raised by BotMatchProcess with (true, bot) on success, or (false, null) when the request
    /// fails or returns no bot.
    /// </summary>
    public event Callback<bool, BotInfo> onFinishBotMatch;

    #endregion

    #region net_getPVPInfo
    /// <summary>
    /// Fills the opponent's nickname and portrait into pvpInfo. The requested id is the side that
    /// is not the local account: the defender when the local player attacks, otherwise the
    /// attacker. On error pvpInfo is left as it was and only a log line is written.
    /// </summary>
    public IEnumerator StartNetGetPVPInfo(PVPBattleInfo pvpInfo)
    {
        // set parameters
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        // If the local account is neither side, the attacker's id is the one requested.
        if (UserProfile.current.account.id == pvpInfo.attackerId)
        {
            param.playerIds.Add(pvpInfo.defenderId);
        }
        else
        {
            param.playerIds.Add(pvpInfo.attackerId);
        }
            

        IGetSimplifiedPlayerInfo api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> result = api.Execute(param);

        // The AsyncResult is itself yielded as a coroutine, so the lines below run only after the
        // response or error has arrived.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
        }
        else
        {
            // Each returned player is matched by id to one side of the battle. A player matching
            // neither side is only logged.
            foreach (var info in result.result.players)
            {
                if (info.id == pvpInfo.attackerId)
                {
                    pvpInfo.attackerName = info.nickName;
                    pvpInfo.attackerPortrait = info.iconId;
                }
                else if (info.id == pvpInfo.defenderId)
                {
                    pvpInfo.defenderName = info.nickName;
                    pvpInfo.defenderPortrait = info.iconId;
                }
                Debug.Log(string.Format("<color=green>NET: id:{0} nickname {1}  IconID:{2}</color>", info.id ?? "null", info.nickName ?? "null", info.iconId ?? "null"));
            }
        }
        yield break;
    }
    

    /// <summary>
    /// Batch form of the method above: one request carries the opponent id of every battle, in list
    /// order. Results are written back by position, not by looking up ids, so the server must
    /// return players in request order with at most one entry per battle. Example: local L, battles
    /// [A vs L, L vs B] → ids [A, B]. Response [A, B]: entry 0 equals its battle's attacker A, so
    /// the attacker fields are filled; entry 1 does not equal attacker L, so the defender fields
    /// are filled.
    /// </summary>
    public IEnumerator StartNetGetPVPInfo(List<PVPBattleInfo> pvpInfos)
    {
        // set parameters
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        List<string> idList = new List<string>();
        foreach(var item in pvpInfos)
        {
            if (UserProfile.current.account.id == item.attackerId)
            {
                idList.Add(item.defenderId);
            }
            else
            {
                idList.Add(item.attackerId);
            }
        }
        // The ids are collected into a separate list first, then all added to the request at once.
        param.playerIds.AddRange(idList.ToArray());


        IGetSimplifiedPlayerInfo api = NetAPI.GetAPI<IGetSimplifiedPlayerInfo>();
        AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> result = api.Execute(param);

        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
        }
        else
        {
            // Steps through pvpInfos in step with the response, so index and response position
            // always refer to the same battle.
            int index = 0;
            foreach (var info in result.result.players)
            {
                if (info.id == pvpInfos[index].attackerId)
                {
                    pvpInfos[index].attackerName = info.nickName;
                    pvpInfos[index].attackerPortrait = info.iconId;
                }
                else
                {
                    pvpInfos[index].defenderName = info.nickName;
                    pvpInfos[index].defenderPortrait = info.iconId;
                }
                index++;
                Debug.Log(string.Format("<color=green>NET: id:{0} nickname {1}  IconID:{2}</color>", info.id ?? "null", info.nickName ?? "null", info.iconId ?? "null"));
            }
        }
        // Finishes one frame later than the single-battle overload.
        yield return null;
    }

    /// <summary>
    /// Requests the given player's dobbles and powers from their last battle and only logs them;
    /// nothing is stored. StartBattle makes the same request inline and keeps the ids.
    /// </summary>
    private IEnumerator StartNetGetLastRivalDobbleInfo(string id)
    {
        // set parameters
        GetLastBattleDobbleInfoParameter param = new GetLastBattleDobbleInfoParameter();
        // The id is sent in the request field named playfabId.
        param.playfabId = id;
       

        IGetLastBattleDobbleInfo api = NetAPI.GetAPI<IGetLastBattleDobbleInfo>();
        AsyncResult<GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult, NetError> result = api.Execute(param);

        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
        }
        else
        {
            foreach (var info in result.result.dobbles)
            {
                Debug.Log(string.Format("<color=green>Get last {0} dobbles:{1}</color>", param.playfabId, info));
            }
            foreach (var info in result.result.powers)
            {
                Debug.Log(string.Format("<color=green>Get last {0} powers:{1}</color>", param.playfabId, info));
            }
        }
    }
    #endregion

    #region network_all
    /// <summary>
    /// Entry point for the duel screen: it starts StartRefreshDuelInfo, which in turn starts the
    /// mail-reward pass.
    /// </summary>
    public void RefreshDuelInfo()
    {
        StartCoroutine(StartRefreshDuelInfo());
    }

    /// <summary>
    /// False while StartRefreshReward is running; StartRefreshDuelInfo polls it before hiding the
    /// loading overlay. It starts true, so a wait with no reward pass running ends at once.
    /// </summary>
    private bool _isGetRewardMailFinish = true;
    /// <summary>
    /// Mail pass. It fetches the mail list and replaces the local one, then claims the attachments
    /// of every DUEL_GAME_REWARD mail. For unpicked PVP_RESULT mail it reads the rank and duel
    /// point, and after the loop it opens one weekly result dialog. If several unpicked PVP_RESULT
    /// mails exist, the last one read sets the values shown.
    /// </summary>
    private IEnumerator StartRefreshReward()
    {
        _isGetRewardMailFinish = false;
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        // 1. get mail list
        IGetMailListAPI mlApi = NetAPI.GetAPI<IGetMailListAPI>();
        GetMailListParameter mlParam = new GetMailListParameter();
        var miResult = mlApi.Execute(mlParam);
        yield return StartCoroutine(miResult);
        // On failure the flag is reset before returning, so the waiting StartRefreshDuelInfo does
        // not spin forever.
        if (miResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get mail list failed!</color>"));
            LoadingManager.instance.HideLoading();
            _isGetRewardMailFinish = true;
            yield break;
		}
        Debug.Log(string.Format("<color=green>get mail list success!</color>"));
        GetMailListResult result = miResult.result;
        // A null mail list from the server keeps the previous local list instead of clearing it.
        UserProfile.current.gameInfo.mailInfos = result.mails ?? UserProfile.current.gameInfo.mailInfos;
        UserProfileManager.instance.Save();

        bool isGetPVPWeeklyReward = false;
        // -1 means the value was not found in the mail content. A -1 is passed on unchanged to
        // GetPVPRewardItem and dialog.Init.
        int rank = -1, duelPoint = -1;
        foreach (var mailItem in UserProfile.current.gameInfo.mailInfos)
        {
            // 2. get rewards of duel mails;
            if (mailItem.Value.type == (int)MailType.DUEL_GAME_REWARD)
            {
                // Each reward mail shows the overlay again, because HideLoading at the end of the
                // previous one closed it.
                LoadingManager.instance.ShowLoading();
                LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
                IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
                GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
                gmaParam.mailIds = new List<string>() { mailItem.Value.uniqueKey };
                AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);
                Dictionary<string, int> rewards = new Dictionary<string, int>();
                yield return StartCoroutine(gmaResult);
                if (gmaResult.hasError)
                {
                    Debug.Log(string.Format("<color=red>get reward failed!</color>"));
                }
                else
                {
                    Debug.Log(string.Format("<color=green>get reward success!</color>"));
                    // The log summary is built from the mail's own attachment list, not from the
                    // server response. Duplicate ids are summed: attachments [x 5, y 1, x 3] give
                    // {x: 8, y: 1}.
                    List<ItemInfo> rewardList = mailItem.Value.attachements;
                    string id;
                    int count;
                    ItemInfo item;
                    for (int i = 0; i < rewardList.Count; i++)
                    {
                        item = rewardList[i];
                        id = item.id;
                        count = item.count;
                        if (rewards.ContainsKey(id))
                        {
                            rewards[id] += count;
                        }
                        else
                        {
                            rewards[id] = count;
                        }
                    }
                    // Setting picked changes the stored mail object, not the dictionary's keys, so
                    // the foreach over mailInfos stays valid. The inventory itself is updated from
                    // the server response on the next two lines.
                    UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
                    UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                    UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
				    UserProfileManager.instance.Save();
                    if (rewards.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<color=green> reward:");
                        foreach (var pair in rewards)
                        {
                            sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                        }
                        sb.Append("</color>");
                        Debug.Log(sb);
                    }
                }
                LoadingManager.instance.HideLoading();
            }
            // Only unread weekly result mail opens the dialog. This loop does not mark it picked;
            // StartGetPVPReward claims it later.
            if (mailItem.Value.type == (int)MailType.PVP_RESULT && !mailItem.Value.picked)
            {
                isGetPVPWeeklyReward = true;
                // The content is JSON. Both values are cast to string before conversion, so the
                // content must hold them as JSON strings: "RankIndex":"3" gives rank 3. A
                // non-numeric string makes Convert.ToInt32 throw.
                JsonData data = JsonMapper.ToObject(mailItem.Value.content);
                if (data.Keys.Contains("RankIndex"))
                {
                    string retString = (string)data["RankIndex"];
                    rank = Convert.ToInt32(retString);
                }
                if (data.Keys.Contains("DuelPoint"))
                {
                    string retString = (string)data["DuelPoint"];
                    duelPoint = Convert.ToInt32(retString);
                }
            }
        }
        // Placed as the first sibling in the dialog container, so it draws beneath the container's
        // other dialogs.
        if (isGetPVPWeeklyReward)
        {
            GameObject go = Resources.Load<GameObject>(UI_DIALOG_DUEL_REWARD);
			var dialog = GameObject.Instantiate(go).GetComponent<UIDialogDuelReward>();
			dialog.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
			dialog.GetComponent<RectTransform>().SetAsFirstSibling();
            dialog.gameObject.SetActive(true);
            // The dialog shows one item, chosen from the rank read above.
            ItemInfo item = PVPDataManager.instance.GetPVPRewardItem(rank);
            var itemList = new List<ItemInfo>();
            itemList.Add(item);
            dialog.Init(rank, duelPoint, itemList);
            // Kept so StartGetPVPReward can remove this dialog when it opens the box.
            _goDialogDuelReward = dialog.gameObject;
        }
        // Signals the end of the pass to StartRefreshDuelInfo.
        _isGetRewardMailFinish = true;
    }
    /// <summary>
    /// Battle-data pass. It starts the mail pass without waiting for it, then fetches pending
    /// battles and finished records. Records are normalised, merged and trimmed, the player's duel
    /// point is refreshed and onFinishRefreshDuelInfo is raised. Finally it waits for the mail pass
    /// before hiding the overlay. Both passes call Show and HideLoading, so the overlay can close
    /// while the other pass is still working.
    /// </summary>
    private IEnumerator StartRefreshDuelInfo()
    {
        // Not yielded: the mail pass runs alongside this one and is joined at the loop at the end.
        StartCoroutine(StartRefreshReward());
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        // 3. update battle history and battle list
        IUpdateRegularDataAPI urdApi = NetAPI.GetAPI<IUpdateRegularDataAPI>();
        UpdateRegularDataParameter urdParam = new UpdateRegularDataParameter();
        AsyncResult<UpdateRegularDataParameter, UpdateRegularDataResult, NetError> urdResult = NetworkManager.instance.SendMessage<IUpdateRegularDataAPI, UpdateRegularDataParameter, UpdateRegularDataResult>(urdParam);
        yield return StartCoroutine(urdResult);
        if (urdResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get pvp battle infos failed!</color>"));
            // On error the event is still raised and the overlay hidden. The mail pass may keep
            // running and clears its flag on its own.
            if (onFinishRefreshDuelInfo != null)
            {
                onFinishRefreshDuelInfo();
            }
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>get pvp battle infos success!</color>"));
        UpdateRegularDataResult result = urdResult.result;
        // Pending battles are replaced as a whole when present; a null list keeps the previous
        // ones.
        UserProfile.current.gameInfo.pvpBattleInfos = result.battleInfos ?? UserProfile.current.gameInfo.pvpBattleInfos;
        if (result.battleRecords != null)
        {
            foreach (var pair in result.battleRecords)
            {
                // A negative defender score means the defender never played. The score becomes 0,
                // the attacker wins, and non-friend battles are relabelled ExpireReward. Example:
                // defenderScore -1 in a non-friend battle → 0, winner = attacker, type
                // ExpireReward; a FriendBattle keeps its type.
                if (pair.Value.defenderScore < 0)
                {
                    pair.Value.defenderScore = 0;
                    pair.Value.winnerId = pair.Value.attackerId;
                    if (pair.Value.BattleType != PVPBattleType.FriendBattle)
                    {
                        pair.Value.BattleType = PVPBattleType.ExpireReward;
                    }
                }
                // rivalId is whichever side is not the local account.
                pair.Value.rivalId = UserProfile.current.account.id == pair.Value.attackerId ? pair.Value.defenderId : pair.Value.attackerId;
                // New records are merged into the stored ones, overwriting entries with the same
                // key.
                UserProfile.current.gameInfo.pvpBattleRecords[pair.Key] = pair.Value;
            }

            // update PVPBattleRecords data
            int recordNum = 15;
            // The cap of 15 applies unless the DuelHistoryListMax config entry overrides it.
            GameConfig.TryGetValue<int>("DuelHistoryListMax", ref recordNum);
            int listNum = 0;

            // The records are copied out first because the stored dictionary is cleared and
            // rebuilt, and it cannot be changed while being enumerated.
            var records = new Dictionary<string, PVPBattleInfo>();
            foreach (var kv in UserProfile.current.gameInfo.pvpBattleRecords)
            {
                records[kv.Key] = kv.Value;
            }
            UserProfile.current.gameInfo.pvpBattleRecords.Clear();

            // sort records for back time
            foreach (var kv in records.OrderByDescending(s => s.Value.endTimestamp))
            {
                // Keeps the newest recordNum records by endTimestamp. Example: 20 records with a
                // cap of 15 → the 15 latest stay and the 5 oldest are dropped. A cap of 0 or less
                // keeps none.
                if (listNum < recordNum)
                {
                    listNum++;
                    UserProfile.current.gameInfo.pvpBattleRecords[kv.Key] = kv.Value;
                }
                else
                {
                    break;
                }
            }

            // clear out timeout records
            var ret = from s in UserProfile.current.gameInfo.pvpBattleRecords select s.Value.id;
            // Collects the id field, not the dictionary key, of each kept record. PVPDataRecorder
            // then drops stored data for every other key.
            List<string> retlist = new List<string>(ret);
            PVPDataRecorder.ClearKeysBut(retlist);

        }

        // 4. get player icon 
        UserPortraitManager.instance.GetSimplifiedPlayerInfo((SimplifiedPlayerInfo info) =>
        {
            // The callback writes the server's duel point and announces it through the
            // DuelPointChanged event.
            UserProfile.current.gameInfo.duelpoint = info.duelPoint;
            EventDispatcher.Instance.DispatchEvent("DuelPointChanged", UserProfile.current.gameInfo.duelpoint);
        }, UserProfile.current.account.id, null);
        // Saves the battle lists. A duel point that arrives through the callback after this line
        // is not part of this save.
        UserProfileManager.instance.Save();

        //base on ui to make rival battle info update;
        if (onFinishRefreshDuelInfo != null)
        {
            // Raised before the mail pass may have finished, so listeners see battle data while
            // rewards are still being claimed.
            onFinishRefreshDuelInfo();
        }
        // Polls once per frame. The overlay is hidden only after both passes have ended.
        while (_isGetRewardMailFinish == false)
        {
            yield return null;
        }
        LoadingManager.instance.HideLoading();
    }
    /// <summary>
    /// Attacker path after the local game ends: it creates the challenge on the server with this
    /// player's score and lineup.
    /// </summary>
    public void StartChallenge(PVPBattleType battleType, string rivalId, int gameType, int themeId, int score, List<string> dobbles, List<string> powers)
    {
        StartCoroutine(SendStartChallenge(battleType, rivalId, gameType, themeId, score, dobbles, powers));
    }

    /// <summary>
    /// Sends the challenge, then on success swaps _info for the server's battle. It notifies the
    /// rival, fills in names, stores the battle as pending and shows the result dialog with OK and
    /// rematch buttons. On error it closes the battle session and reopens the duel screens instead.
    /// </summary>
    private IEnumerator SendStartChallenge(PVPBattleType battleType, string rivalId, int gameType, int themeId, int score, List<string> dobbles, List<string> powers)
    {
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));
        LoadingManager.instance.ShowLoading();
        IBeginPVPBattleAPI bpbApi = NetAPI.GetAPI<IBeginPVPBattleAPI>();
        BeginPVPBattleParameter bpbParam = new BeginPVPBattleParameter();
        bpbParam.rivalId = rivalId;
        bpbParam.gameId = gameType;
        bpbParam.battleType = (int)battleType;
        bpbParam.themeId = themeId;
        bpbParam.score = score;
        bpbParam.dobbles = dobbles;
        bpbParam.powers = powers;
        AsyncResult<BeginPVPBattleParameter, BeginPVPBattleResult, NetError> bpbResult = NetworkManager.instance.SendMessage<IBeginPVPBattleAPI, BeginPVPBattleParameter, BeginPVPBattleResult>(bpbParam);
        yield return StartCoroutine(bpbResult);
        if (bpbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>start challenge failed!</color>"));
            // Failure leaves the battle view and returns to the duel screen, because no server
            // battle exists to show.
            GameManager.instance.battleSession.SetActive(false);
            UIManager.instance.Open("UISceneDuel");
			UIManager.instance.Open("UIFixedPlayerInfo");
			LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>start challenge success!</color>"));

        // From here on _info is the server's battle, which carries the server's battle id.
        _info = bpbResult.result.battle;
		// rivalId is copied from the argument because PrepareRematchBattleInfo reads it from
		// _info.
		_info.rivalId = rivalId;
        var rivalNotificationId = bpbResult.result.rivalNotificationId ?? string.Empty;
        // The name is read before StartNetGetPVPInfo runs, so it is the attacker name exactly as
        // the server returned it.
        var rivalName = _info.attackerName ?? string.Empty;
        Debugger.Log(string.Format("<color=red>rival notification id{0}</color>", bpbResult.result.rivalNotificationId ?? string.Empty));
        // NOTE push "new challenge" notification
        if (!string.IsNullOrEmpty(rivalNotificationId))
        {
            var notification = string.Format("{0} has challenged you! Play Now!", rivalName);
            // A push is sent only when the server returned a notification id for the rival.
            NotificationManager.instance.PostNotification(rivalNotificationId, notification);
        } 

        // Opponent name and portrait are filled in before the battle is stored and shown.
        yield return StartCoroutine(StartNetGetPVPInfo(_info));

        // The battle stays pending under its server id until the defender finishes;
        // SendFinishChallenge or a later refresh moves it to the records.
        UserProfile.current.gameInfo.pvpBattleInfos[_info.id] = _info;
        UserProfileManager.instance.Save();
        DobbleInBattle.instance.uidobbleInBattle.ClearDobbleAndSkill();

        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk = OnClickOkDuelResult;
        GameManager.instance.uiDialogDuelGameResultVC.onClickRematch = OnClickRematchDuelResult;
        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Defender path after the local game ends: it reports this player's score for an existing
    /// battle. themeId travels as a string on this path.
    /// </summary>
    public void FinishChallenge(PVPBattleType battleType, string battleId, string themeId, int score, List<string> dobbles, List<string> powers)
    {
        StartCoroutine(SendFinishChallenge(battleType, battleId, themeId, score, dobbles, powers));
    }
    /// <summary>
    /// Reports the defender score. On success it records the winner, reward items and duel point
    /// change in _info and moves the battle from pending to records. It also stores and claims the
    /// result mail, pushes a notification to the rival and shows the result dialog. On error only
    /// the overlay is hidden; the battle stays pending and no dialog opens.
    /// </summary>
    private IEnumerator SendFinishChallenge(PVPBattleType battleType, string battleId, string themeId, int score, List<string> dobbles, List<string> powers)
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));
        IEndPVPBattleAPI epbApi = NetAPI.GetAPI<IEndPVPBattleAPI>();
        EndPVPBattleParameter epbParam = new EndPVPBattleParameter();
        epbParam.battleId = battleId;
        epbParam.battleType = (int)battleType;
        epbParam.themeId = themeId;
        epbParam.score = score;
        epbParam.dobbles = dobbles;
        epbParam.powers = powers;
        AsyncResult<EndPVPBattleParameter, EndPVPBattleResult, NetError> epbResult = NetworkManager.instance.SendMessage<IEndPVPBattleAPI, EndPVPBattleParameter, EndPVPBattleResult>(epbParam);
        yield return StartCoroutine(epbResult);
        if (epbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>finish battle failed!</color>"));
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>finish challenge success!</color>"));

        _info.defenderScore = score;
        _info.winnerId = epbResult.result.winnerId;
        _info.rewardItems = epbResult.result.mail.attachements;
        // The change must be computed before duelpoint is overwritten below. Example: stored 100,
        // server 112 → +12. A null server value gives 0 and leaves duelpoint as it was.
        var duelPointChange = epbResult.result.playerDuelPoint == null ? 0 : (epbResult.result.playerDuelPoint.Value - UserProfile.current.gameInfo.duelpoint);
        _info.rewardDuelPoint = duelPointChange;
        // Moves the battle from the pending list to the finished records under the same id.
        UserProfile.current.gameInfo.pvpBattleInfos.Remove(_info.id);
        UserProfile.current.gameInfo.pvpBattleRecords[_info.id] = _info;

        // Dictionary.Add throws if the key is already present, so a mail key that is already
        // stored would fail here.
        if (!string.IsNullOrEmpty(epbResult.result.mail.uniqueKey))
        {
            UserProfile.current.gameInfo.mailInfos.Add(epbResult.result.mail.uniqueKey, epbResult.result.mail);
        }
        UserProfile.current.gameInfo.duelpoint = epbResult.result.playerDuelPoint != null ? epbResult.result.playerDuelPoint.Value : UserProfile.current.gameInfo.duelpoint;
        var rivalNotificationId = epbResult.result.rivalNotificationId ?? string.Empty;
        // On the OnGameFinished defender path the defender is this player, so the rival sees this
        // player's name.
        var rivalName = _info.defenderName;
        Debugger.Log(string.Format("<color=red>rival notification id{0}</color>", epbResult.result.rivalNotificationId ?? string.Empty));
        // NOTE: push "challenge response" notification
        if (!string.IsNullOrEmpty(rivalNotificationId))
        {
            var notification = string.Format("{0} answered your challenge! Check out the result!", rivalName);
            NotificationManager.instance.PostNotification(rivalNotificationId, notification);
        }
        UserProfileManager.instance.Save();
        // Claims the attachments of the mail just stored, as the mail pass does.
        if (!string.IsNullOrEmpty(epbResult.result.mail.uniqueKey))
        {
            LoadingManager.instance.ShowLoading();
            LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
            IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
            GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
            gmaParam.mailIds = new List<string>() { epbResult.result.mail.uniqueKey };
            AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);

            Dictionary<string, int> rewards = new Dictionary<string, int>();
            yield return StartCoroutine(gmaResult);
            if (gmaResult.hasError)
            {
                Debug.Log(string.Format("<color=red>get reward failed!</color>"));
            }
            else
            {
                Debug.Log(string.Format("<color=green>get reward success!</color>"));

                // Same summing as in StartRefreshReward, using this result mail's attachment list.
                List<ItemInfo> rewardList = epbResult.result.mail.attachements;
                string id;
                int count;
                ItemInfo item;
                for (int i = 0; i < rewardList.Count; i++)
                {
                    item = rewardList[i];
                    id = item.id;
                    count = item.count;
                    if (rewards.ContainsKey(id))
                    {
                        rewards[id] += count;
                    }
                    else
                    {
                        rewards[id] = count;
                    }
                }
                UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
                int gold;
                Dictionary<string, int> symbols;
                GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
                UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
                // Names are fetched again before the final save.
                yield return StartCoroutine(StartNetGetPVPInfo(_info));
                UserProfileManager.instance.Save();
                if (rewards.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<color=green> reward:");
                    foreach (var pair in rewards)
                    {
                        sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                    }
                    sb.Append("</color>");
                    Debug.Log(sb);
                }
            }
        }
        // Clears this battle's lineup before showing the dialog; OK and rematch are wired up again
        // for this battle.
        DobbleInBattle.instance.uidobbleInBattle.ClearDobbleAndSkill();
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk = OnClickOkDuelResult;
        GameManager.instance.uiDialogDuelGameResultVC.onClickRematch = OnClickRematchDuelResult;

        // Each surviving card on either controller is moved to the given sorting layers. Destroyed
        // entries and objects without a Card component are skipped.
        if (BattleManager.Instance.cardController != null)
        {
            foreach (var cardGO in BattleManager.Instance.cardController.cardList)
            {
                if (cardGO == null)
                {
                    continue;
                }
                Card card = cardGO.GetComponent<Card>();
                if (card == null)
                {
                    continue;
                }
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
        }

        if (BattleManager.Instance.cardControllerClassic != null)
        {
            foreach (var cardGO in BattleManager.Instance.cardControllerClassic.cardList)
            {
                if (cardGO == null)
                {
                    continue;
                }
                Card card = cardGO.GetComponent<Card>();
                if (card == null)
                {
                    continue;
                }
                card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            }
        }

        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Requests a bot opponent; the result reaches listeners only through onFinishBotMatch.
    /// </summary>
    public void BotMatch()
    {
        currRivalMatchType = ERivalMatchType.Bot;
        StartCoroutine(BotMatchProcess());
    }

    public IEnumerator BotMatchProcess()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_MATCHING));
        IPVPBotMatchAPI bmApi = NetAPI.GetAPI<IPVPBotMatchAPI>();
        PVPBotMatchParameter bmParam = new PVPBotMatchParameter();
        AsyncResult<PVPBotMatchParameter, PVPBotMatchResult, NetError> bmResult = NetworkManager.instance.SendMessage<IPVPBotMatchAPI, PVPBotMatchParameter, PVPBotMatchResult>(bmParam);
        yield return StartCoroutine(bmResult);
        // A response without a bot counts as a failure, just like a network error.
        if (bmResult.hasError || bmResult.result.bot == null)
        {
            Debug.Log(string.Format("<color=red>bot match failed!</color>"));
            if (onFinishBotMatch != null)
            {
                onFinishBotMatch(false, null);
            }
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>bot match success!</color>"));
        if (onFinishBotMatch != null)
        {
            onFinishBotMatch(true, bmResult.result.bot);
        }
        LoadingManager.instance.HideLoading();
    }

    public void EndBotBattle()
    {
        StartCoroutine(EndBotBattleProcess());
    }

    /// <summary>
    /// Bot path after the local game ends. It sends the whole _info, whose two scores
    /// OnGameFinished has already set. On success it stores winner, duel point and result mail,
    /// then claims the mail and shows the result dialog. Only the OK action is assigned here.
    /// </summary>
    public IEnumerator EndBotBattleProcess()
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_FINISHBATTLE));
        IEndPVPBotBattleAPI bbApi = NetAPI.GetAPI<IEndPVPBotBattleAPI>();
        EndPVPBotBattleParameter bbParam = new EndPVPBotBattleParameter();
        bbParam.battle = _info;
        AsyncResult<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError> bbResult = NetworkManager.instance.SendMessage<IEndPVPBotBattleAPI, EndPVPBotBattleParameter, EndPVPBotBattleResult>(bbParam);
        yield return StartCoroutine(bbResult);
        if (bbResult.hasError)
        {
            Debug.Log(string.Format("<color=red>finish bot battle failed!</color>"));
            LoadingManager.instance.HideLoading();
            yield break;
        }
        Debug.Log(string.Format("<color=green>finish bot battle success!</color>"));
        _info.winnerId = bbResult.result.winnerId;
        UserProfile.current.gameInfo.duelpoint = bbResult.result.playerDuelPoint != null ? bbResult.result.playerDuelPoint.Value : UserProfile.current.gameInfo.duelpoint;
        // The indexer replaces an existing entry with the same key instead of throwing, unlike the
        // Add used in the other finish paths.
        UserProfile.current.gameInfo.mailInfos[bbResult.result.mail.uniqueKey] = bbResult.result.mail;
        UserProfileManager.instance.Save();

        // get reward
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
        IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds = new List<string>() { bbResult.result.mail.uniqueKey };
        AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);

        // Rewards are summed from the mail's attachment list, as in the other reward claims.
        Dictionary<string, int> rewards = new Dictionary<string, int>();
        yield return StartCoroutine(gmaResult);
        if (gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get reward failed!</color>"));
        }
        else
        {
            Debug.Log(string.Format("<color=green>get reward success!</color>"));
            List<ItemInfo> rewardList = bbResult.result.mail.attachements;
            string id;
            int count;
            ItemInfo item;
            for (int i = 0; i < rewardList.Count; i++)
            {
                item = rewardList[i];
                id = item.id;
                count = item.count;
                if (rewards.ContainsKey(id))
                {
                    rewards[id] += count;
                }
                else
                {
                    rewards[id] = count;
                }
            }
            UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
            int gold;
            Dictionary<string, int> symbols;
            GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
            UserProfileManager.instance.UpdateItems(gmaResult.result.items);
            UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
            UserProfileManager.instance.Save();
            if (rewards.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<color=green> reward:");
                foreach (var pair in rewards)
                {
                    sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                }
                sb.Append("</color>");
                Debug.Log(sb);
            }
        }
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk = OnClickOkDuelResult;
        LoadingManager.instance.HideLoading();
    }

	/// <summary>
	/// Prepares and launches a duel. It clears the previous cards, loads the config and theme,
	/// fills in names and sets up the opponent lineup, then logs analytics and starts the game in
	/// time or step mode. OnGameFinished is subscribed so the score is reported when the game ends.
	/// </summary>
	public IEnumerator StartBattle(PVPBattleInfo info, BotInfo botInfo = null)
	{
		// Ignores a second start while a battle is running; OnGameFinished clears the flag.
		if (_battleStart)
			yield break;

		_battleStart = true;

		if (BattleManager.Instance.cardController != null)
		{
			// Destroy takes effect at frame end, so the children stay indexable while the loop
			// runs backwards over them.
			for (int i = BattleManager.Instance.cardController.cardContainer.transform.childCount - 1; i >= 0; i--)
			{
				var card = BattleManager.Instance.cardController.cardContainer.transform.GetChild(i).gameObject;
				Destroy(card);
			}
		}

		if (BattleManager.Instance.cardControllerClassic != null && BattleManager.Instance.cardControllerClassic.cardList != null)
		{
			for (int i = BattleManager.Instance.cardControllerClassic.cardList.Count - 1; i >= 0; i--)
			{
				var card = BattleManager.Instance.cardControllerClassic.cardList[i];
				Destroy(card);
			}
		}

		LoadingManager.instance.ShowLoading();
		LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_STARTBATTLE));
		// OnGameFinished removes itself, so each successful start adds exactly one handler.
		BattleManager.Instance.onGameFinished += OnGameFinished;
		_info = info;
		_botInfo = botInfo;
		// The theme fields are written into the object the data manager returned, then that object
		// is handed to BattleManager.
		_data = PVPDataManager.instance.GetInfoByGameId(info.gameId);
		PVPThemeData themeData = PVPDataManager.instance.GetThemeInfoByID(info.themeId);
		_data.symbolTheme = themeData.symbolName;
		_data.theme = themeData.inGameBG;
		_data.chapterName = themeData.chapterName;
		BattleManager.Instance.battleData = _data;
		// Names are filled in before the lineup is set up and the game starts.
		yield return StartCoroutine(StartNetGetPVPInfo(_info));

		// A non-empty trickType makes this a boss battle, and the boss replaces any rival lineup.
		if (_data.trickType != null && _data.trickType.Length > 0)
		{
			DobbleInBattle.instance.SetBossInBattle(_data);
		}
		else {
			List<string> rivalDobbles = new List<string>();
			List<string> rivalPowers = new List<string>();
			// When the rival is the attacker, the battle already carries their lineup. Otherwise
			// non-classic games fetch the rival's last lineup, and classic games use empty lists.
			// A fetch error also leaves the lists empty.
			if (info.attackerId == info.rivalId) {
				rivalDobbles = info.attackerDobbles;
				rivalPowers = info.attackerPowers;
			} else if (!_data.isClassic) {
				GetLastBattleDobbleInfoParameter param = new GetLastBattleDobbleInfoParameter();
				param.playfabId = info.rivalId;

				IGetLastBattleDobbleInfo api = NetAPI.GetAPI<IGetLastBattleDobbleInfo>();
				AsyncResult<GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult, NetError> result = NetworkManager.instance.SendMessage<IGetLastBattleDobbleInfo, GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult>(param);

				yield return StartCoroutine(result);

				if (result.hasError)
				{
					Debug.Log(string.Format("<color=red> get  simplified player info wrong </color>"));
				}
				else {
					rivalDobbles = new List<string>();
					rivalPowers = new List<string>();
					// The entries are pairs, and only Item1, the id, is passed to the battle.
					foreach (var dobble in result.result.dobbles) {
						rivalDobbles.Add(dobble.Item1);
						Debug.Log(string.Format("<color=green>Get last {0} dobbles:{1}</color>", param.playfabId, dobble));
					}
					foreach (var power in result.result.powers) {
						rivalPowers.Add(power.Item1);
						Debug.Log(string.Format("<color=green>Get last {0} powers:{1}</color>", param.playfabId, power));
					}
				}
			}

			DobbleInBattle.instance.SetDuelDobbleInBattle(rivalDobbles, rivalPowers);
		}
        // log analytics event
        var matchMode = AnalyticsLogger.instance.GetMatchType(BattleManager.Instance.battleData);

        // Fractions are sent as whole percentages, truncated by the cast: 0.357 → 35.
        AnalyticsLogger.instance.LogMatchStartEvent(
            AnalyticsLogger.instance.GetSessionId("MatchStart"),
            "mission_" + BattleManager.Instance.battleData.missionId.ToString(),
            (int)AnalyticsLogger.ELaunchType.DUEL_MODE,
            (int)AnalyticsLogger.EWorldType.NA,
            AnalyticsLogger.ELaunchMatchMethod.MATCH_MAKING,
            true,
            matchMode,
            (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100.0f),
            (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100.0f),
            (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100.0f),
            BattleManager.Instance.battleData.poolSize,
            BattleManager.Instance.battleData.upCardSymbolNum,
            BattleManager.Instance.battleData.difficultAngleMin,
            BattleManager.Instance.battleData.difficultAngleMax,
            (int)(BattleManager.Instance.battleData.difficultSizeMin * 100.0f),
            (int)(BattleManager.Instance.battleData.difficultSizeMax * 100.0f),
            MonoSingleton<UserProfileManager>.instance.energy,
            BattleManager.Instance.battleData.cost,
            "not_applicable", // skill_id
            "not_applicable", // skill_cost (silver)
            false);

		// A time limit takes priority over a step limit. If both are 0 or less no game is started,
		// but the overlay is still hidden and the top screen closed.
		if (_data.limitationTime > 0) {
			BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVP_DUEL);
		}
		else if (_data.limitationStep > 0) {
			BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVP_DUEL);
		}
		LoadingManager.instance.HideLoading();

        AnalyticsLogger.instance.LogScreen(
			UIManager.instance.TopScreenType,
			AnalyticsLogger.EScreenType.BATTLE_SCENE,
        	AnalyticsLogger.ENavActionType.CLICK_BUTTON
		);
		// The top screen is logged first, then closed, and the battle scene recorded as the new
		// top.
		UIManager.instance.CloseTop();
		UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.BATTLE_SCENE;
	}

	/// <summary>
	/// Tutorial version of StartBattle. It uses no _battleStart guard, no loading overlay and no
	/// network calls. Only the non-classic card container is cleared, the lineup comes from the
	/// attacker side of info, and OnTutorialBattleFinish handles the end.
	/// </summary>
	private IEnumerator StartTutorialBattleProc(PVPBattleInfo info)
	{
		if (BattleManager.Instance.cardController != null)
		{
			for (int i = BattleManager.Instance.cardController.cardContainer.transform.childCount - 1; i >= 0; i--)
			{
				var card = BattleManager.Instance.cardController.cardContainer.transform.GetChild(i).gameObject;
				Destroy(card);
			}
		}

		_info = info;
        _data = PVPDataManager.instance.GetInfoByGameId(info.gameId);
        PVPThemeData themeData = PVPDataManager.instance.GetThemeInfoByID(info.themeId);
        _data.symbolTheme = themeData.symbolName;
        _data.theme = themeData.inGameBG;
        _data.chapterName = themeData.chapterName;
        BattleManager.Instance.battleData = _data;
        // Subscribed here and removed by OnTutorialBattleFinish itself.
        BattleManager.Instance.onGameFinished += OnTutorialBattleFinish;

        if (_data.trickType != null && _data.trickType.Length > 0)
        {
            DobbleInBattle.instance.SetBossInBattle(_data);
        }
        else
        {
            DobbleInBattle.instance.SetDuelDobbleInBattle(info.attackerDobbles, info.attackerPowers);
        }
        if (_data.limitationTime > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVP_DUEL);

        }
        else if (_data.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVP_DUEL);

        }


        AnalyticsLogger.instance.LogScreen(
			UIManager.instance.TopScreenType,
			AnalyticsLogger.EScreenType.BATTLE_SCENE,
        	AnalyticsLogger.ENavActionType.CLICK_BUTTON
		);
		UIManager.instance.CloseTop();
		UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.BATTLE_SCENE;

		yield break;
	}

	/// <summary>
	/// Pushes the locally stored energy value to the server and only logs the outcome.
	/// </summary>
	private IEnumerator StartSyncEnergy()
    {
        SyncDataParameter sdParam = new SyncDataParameter();
        sdParam.energy = UserProfile.current.gameInfo.energy;
        AsyncResult<SyncDataParameter, SyncDataResult, NetError> sdAsync = NetworkManager.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
        yield return StartCoroutine(sdAsync);
        if (sdAsync.hasError)
        {
            Debug.Log(string.Format("<color=red>sync energy failed!</color>"));
            yield break;
        }
        Debug.Log(string.Format("<color=green>sync energy success!</color>"));
    }

    /// <summary>
    /// Builds a new battle against the rival of recordInfo. This player becomes the attacker with
    /// the current lineup and passive powers; the rival becomes the defender, with fields copied
    /// from whichever side of recordInfo they held. Both scores are -1, meaning not yet played.
    /// Friend battles stay friend battles, and every other type becomes RepeatBattle.
    /// </summary>
    public static PVPBattleInfo PrepareRematchBattleInfo(PVPBattleInfo recordInfo)
    {
        PVPBattleInfo battle = new PVPBattleInfo();
        // Placeholder id. Because the attacker is this player, OnGameFinished takes the
        // StartChallenge path, where the server battle with its real id replaces _info.
        battle.id = "InitGame";
        battle.gameId = recordInfo.gameId;
        if (recordInfo.BattleType == PVPBattleType.FriendBattle)
        {
            battle.BattleType = PVPBattleType.FriendBattle;
        }
        else
        {
            battle.BattleType = PVPBattleType.RepeatBattle;
        }
        
        battle.themeId = recordInfo.themeId;
        battle.attackerId = UserProfile.current.account.id;
        battle.attackerName = UserProfile.current.userInfo.nickname;
        battle.attackerLevel = UserProfile.current.gameInfo.level;
        // -1 marks a score not yet set.
        battle.attackerScore = -1;
        battle.attackerDuelPoint = UserProfile.current.gameInfo.duelpoint;

		List<string> dobbles = null;
		List<string> skills = new List<string>();
		dobbles = DobbleInBattle.instance.GetDobbleInBattleID();
		Dictionary<string, int> dobblePowerPokemonId = DobbleDataManager.instance.dobblePowerDictionary;
		List<int> skillIds = DobbleInBattle.instance.GetDobbleInBattleSkillID();
		Skill_ID_Level skillIdLevel;
		// A struct reused as the lookup key. Only the level 1 entry of each skill is checked.
		skillIdLevel.level = 1;
		for (int i = 0; i < skillIds.Count; ++i)
		{
			skillIdLevel.id = skillIds[i];
			DobbleSkillProperty skillProperty = null;
			// Skills without a level 1 entry, and ACTIVE skills, are left out, so only the other
			// skill types reach the powers list.
			if (!DobbleDataManager.instance.dobblePowerUpDictionary.TryGetValue(skillIdLevel, out skillProperty)
				|| skillProperty.skillType == DobbleSkill.ESkillType.ACTIVE)
                continue;
			// Reverse lookup from skill id to power id. Example: {"p1": 7} with skill 7 gives
			// "p1". First throws if no entry has that value.
			string skill = dobblePowerPokemonId.First(obj => obj.Value == skillIdLevel.id).Key;
			skills.Add(skill);
		}

		battle.attackerDobbles = new List<string>();
		battle.attackerPowers = new List<string>();

		battle.attackerDobbles.AddRange(dobbles);
		battle.attackerPowers.AddRange(skills);

        battle.defenderId = recordInfo.rivalId;
        // Each defender field comes from the side of recordInfo whose id equals rivalId.
        battle.defenderName = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderName : recordInfo.attackerName;
        battle.defenderLevel = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderLevel : recordInfo.attackerLevel;
        battle.defenderDuelPoint = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderDuelPoint : recordInfo.attackerDuelPoint;
        battle.defenderScore = -1;
        battle.defenderDobbles = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderDobbles : recordInfo.attackerDobbles;
        battle.defenderPowers = recordInfo.rivalId == recordInfo.defenderId ? recordInfo.defenderPowers : recordInfo.attackerPowers;
        battle.rivalId = recordInfo.rivalId;

        return battle;
    }
    #endregion

    #region start_battle
    /// <summary>
    /// The battle session object is activated before the coroutine sets up the tutorial battle.
    /// </summary>
    public void StartTutorialBattle(PVPBattleInfo info)
    {
        GameManager.instance.battleSession.gameObject.SetActive(true);
        PVPManager.instance.StartCoroutine(StartTutorialBattleProc(info));
    }

    /// <summary>
    /// No BotInfo is passed here, so a battle started this way finishes through the player paths of
    /// OnGameFinished.
    /// </summary>
    public void StartPVPBattle(PVPBattleInfo info)
    {
        GameManager.instance.battleSession.gameObject.SetActive(true);
        PVPManager.instance.StartCoroutine(StartBattle(info));
    }

    

    /// <summary>
    /// Claims every PVP_RESULT mail, picked or not, one at a time. After each successful claim it
    /// removes the weekly dialog and opens a box UI for the rewards. The loop waits until the box
    /// is gone before the next mail, so only one box is open at a time.
    /// </summary>
    public IEnumerator StartGetPVPReward(UIControlBox.EBoxType boxType)
    {
        // 2. get rewards of pvp reward mails
        foreach (var mailItem in UserProfile.current.gameInfo.mailInfos)
        {
            if (mailItem.Value.type == (int)MailType.PVP_RESULT)
            {
                LoadingManager.instance.ShowLoading();
                LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));
                IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
                GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
                gmaParam.mailIds = new List<string>() { mailItem.Value.uniqueKey };
                AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);
                Dictionary<string, int> rewards = new Dictionary<string, int>();
                yield return StartCoroutine(gmaResult);
                if (gmaResult.hasError)
                {
                    Debug.Log(string.Format("<color=red>get reward failed!</color>"));
                    LoadingManager.instance.HideLoading();
                }
                else
                {
                    LoadingManager.instance.HideLoading();
                    Debug.Log(string.Format("<color=green>get reward success!</color>"));
                    List<ItemInfo> rewardList = mailItem.Value.attachements;
                    string id;
                    int count;
                    ItemInfo item;
                    for (int i = 0; i < rewardList.Count; i++)
                    {
                        item = rewardList[i];
                        id = item.id;
                        count = item.count;
                        if (rewards.ContainsKey(id))
                        {
                            rewards[id] += count;
                        }
                        else
                        {
                            rewards[id] = count;
                        }
                    }
                    // Unlock listeners are active from just before the profile update until one
                    // frame later. Dobbles or powers unlocked during that window land in
                    // UIDialogNewUnlocked's lists.
                    EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
					EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
                    // Only the picked field of the stored mail changes, so the enumeration over
                    // mailInfos stays valid across the yields below.
                    UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
                    UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                    UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
                    UserProfileManager.instance.Save();
                    yield return null;
					EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
					EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
                    if (rewards.Count > 0)
                    {
                        // The weekly dialog is removed once there is something to show in the box.
                        if (_goDialogDuelReward != null)
                        {
                            Destroy(_goDialogDuelReward);
                        }

						GameObject go = Resources.Load<GameObject>("UISceneOpenBox");
						var uiOpenBox = GameObject.Instantiate(go).GetComponent<UISceneOpenBox>();
						uiOpenBox.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
						uiOpenBox.GetComponent<RectTransform>().SetAsLastSibling();
						uiOpenBox.gameObject.SetActive(true);
						// The box type is set before Init.
						uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PVPBox;
						uiOpenBox.Init(rewards,boxType);
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<color=green> reward:");
                        foreach (var pair in rewards)
                        {
                            sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                        }
                        sb.Append("</color>");
                        Debug.Log(sb);
                        // A destroyed Unity object compares equal to null, so this waits until the
                        // box UI has been destroyed.
                        while (uiOpenBox != null)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region event_handling

    /// <summary>
    /// Records each unlocked dobble id once; an id already in the list is not added again.
    /// </summary>
    private void OnDobbleUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }
    /// <summary>
    /// Same as above for power ids.
    /// </summary>
    private void OnPowerUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }


    private void OnGameStarted()
    {
        BattleManager.Instance.onGameStarted -= OnGameStarted;
    }

    /// <summary>
    /// End of a StartBattle game. It runs only once per start, because of the flag and because it
    /// unsubscribes itself. Without a bot, the local attacker creates the challenge and the
    /// defender reports a score for an existing battle. With a bot, both scores are filled in and
    /// sent together.
    /// </summary>
    private void OnGameFinished(GameResult result)
    {
		if (!_battleStart)
			return;

		_battleStart = false;
        Debug.Log("<color=red>Game finished. XXX</color>");
        BattleManager.Instance.onGameFinished -= OnGameFinished;
        _result = result;
        if (_botInfo == null)
        {
            if (_info.attackerId == UserProfile.current.account.id)
            {
                // this client created challenge so it is attacker
                _info.attackerScore = result.gameScoreResult.totalScore;

                string defenderId = _info.defenderId;
                int gameId = _info.gameId;
                int themeId = _info.themeId;
                int score = _info.attackerScore;
                List<string> dobbles = _info.attackerDobbles;
                List<string> powers = _info.attackerPowers;
                // The battle type travels with the challenge, so friend and repeat battles keep
                // their type on the server.
                StartChallenge(_info.BattleType, defenderId, gameId, themeId, score, dobbles, powers);
            }
            else
            {
                // this client is defender, attacker still does not release the new score, so only send score to this puzzle.
                _info.defenderScore = result.gameScoreResult.totalScore;

                // The existing battle id tells the server which challenge this score answers.
                string battleId = _info.id;

                string themeId = _info.themeId.ToString();
                int score = _info.defenderScore;
                List<string> dobbles = _info.defenderDobbles;
                List<string> powers = _info.defenderPowers;
                FinishChallenge(_info.BattleType, battleId, themeId, score, dobbles, powers);
            }
        }
        else
        {
            _info.attackerScore = result.gameScoreResult.totalScore;
            // The bot's score is looked up by game id as a string: gameId 3 → key "3". A missing
            // key gives 0.
            string key = _info.gameId.ToString();
            int value = 0;
            _botInfo.scores.TryGetValue(key, out value);
            _info.defenderScore = value;
            EndBotBattle();
        }
    }
    /// <summary>
    /// End of a tutorial game: unsubscribes itself and reports the result.
    /// </summary>
    private void OnTutorialBattleFinish(GameResult result)
    {
    	BattleManager.Instance.onGameFinished -= OnTutorialBattleFinish;
    	_result = result;

    	StartCoroutine(RunFinishTutorialBattle(result));
    }

    private IEnumerator RunFinishTutorialBattle(GameResult result)
    {
    	LoadingManager.instance.ShowLoading();

		EndPVPTutorialBattleParameter param = new EndPVPTutorialBattleParameter();
		var async = NetworkManager.instance.SendMessage<IEndPVPTutorialBattleAPI, EndPVPTutorialBattleParameter, EndPVPTutorialBattleResult>(param, customErrorHandler: (e) => {
			return false;
		});
		yield return StartCoroutine(async);
		if (async.hasError)
		{
			Debug.Log(string.Format("<color=red> End PVP Tutorial Battle with error: {0}</color>", async.error.message));
			LoadingManager.instance.HideLoading();
			yield break;
		}

		// The local player is the defender and is always made the winner. The attacker gets 90% of
		// the score, truncated: 1000 → 900, 15 → 13.
		_info.defenderScore = result.gameScoreResult.totalScore;
		_info.attackerScore = (int)(result.gameScoreResult.totalScore * 0.9f);	// force lesser score for attacker (tutorial failed)
		_info.winnerId = UserProfile.current.account.id;

		// The tutorial battle is removed from the pending list but not added to the records.
		UserProfile.current.gameInfo.pvpBattleInfos.Remove(_info.id);
		UserProfile.current.gameInfo.duelpoint = async.result.playerDuelPoint != null ? async.result.playerDuelPoint.Value : UserProfile.current.gameInfo.duelpoint;
		if (async.result.mail != null)
        {
			// Dictionary.Add throws if this mail key is already stored.
			UserProfile.current.gameInfo.mailInfos.Add(async.result.mail.uniqueKey, async.result.mail);
		}

		UserProfileManager.instance.Save();

		// The result dialog opens before the rewards are claimed, and only the OK action is
		// assigned.
		GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
		GameManager.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(_info);
        GameManager.instance.uiDialogDuelGameResultVC.onClickOk = OnClickOkDuelResult;

        if (async.result.mail != null)
        {
            LoadingManager.instance.ShowLoading();
            LoadingManager.instance.UpdateProgress(LocalizationManager.Get(LOC_GETREWARD));

            IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
            GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
            gmaParam.mailIds = new List<string>() { async.result.mail.uniqueKey };
            AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);

            // Rewards are summed from the mail's attachment list, as in the other reward claims.
            Dictionary<string, int> rewards = new Dictionary<string, int>();
            yield return StartCoroutine(gmaResult);
            if (gmaResult.hasError)
            {
                Debug.Log(string.Format("<color=red>get reward failed!</color>"));
            }
            else
            {
                Debug.Log(string.Format("<color=green>get reward success!</color>"));

                List<ItemInfo> rewardList = async.result.mail.attachements;
                string id;
                int count;
                ItemInfo item;
                for (int i = 0; i < rewardList.Count; i++)
                {
                    item = rewardList[i];
                    id = item.id;
                    count = item.count;
                    if (rewards.ContainsKey(id))
                    {
                        rewards[id] += count;
                    }
                    else
                    {
                        rewards[id] = count;
                    }
                }
                UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
                int gold;
                Dictionary<string, int> symbols;
                GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
                UserProfileManager.instance.UpdateItems(gmaResult.result.items);
                UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
                UserProfileManager.instance.Save();
                if (rewards.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<color=green> reward:");
                    foreach (var pair in rewards)
                    {
                        sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                    }
                    sb.Append("</color>");
                    Debug.Log(sb);
                }
            }
        }

        LoadingManager.instance.HideLoading();
        yield break;
    }


    /// <summary>
    /// Rematch button. With less than 1 energy it opens the buy dialog and stops. Otherwise it
    /// spends EnergyCostPerMatch energy (1 by default), resets the lineup and closes the dialog. It
    /// then starts a new battle built from _info. The energy check compares with 1, not with the
    /// configured cost.
    /// </summary>
    private void OnClickRematchDuelResult()
    {
        if (UserProfileManager.instance.energy < 1)
        {
            UIDialogBuyEnergy.ShowDialog();
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            return;
        }
        int costEnergy = 1;
        GameConfig.TryGetValue<int>("EnergyCostPerMatch", ref costEnergy);
        EnergyManager.instance.UseEnergy(costEnergy);

		DobbleInBattle.instance.ReTryDobbleInBattle();
        GameManager.instance.uiDialogDuelGameResultVC.DestryDialog();
        GameManager.instance.uiDialogDuelGameResultVC.gameObject.SetActive(false);
        // _info still holds the finished battle here, so its rivalId and defender fields seed the
        // new battle.
        StartPVPBattle(PrepareRematchBattleInfo(_info));
    }

    /// <summary>
    /// OK button: removes the lineup, the dialog and the battle session, then reopens the duel
    /// screen and player info and records the screen change.
    /// </summary>
    private void OnClickOkDuelResult()
    {
        DobbleInBattle.instance.DestroyDobbleInBattle();
        GameManager.instance.uiDialogDuelGameResultVC.DestryDialog();
        GameManager.instance.battleSession.SetActive(false);
        AnalyticsLogger.instance.LogScreen(
			UIManager.instance.TopScreenType,
			AnalyticsLogger.EScreenType.CHALLENGE,
        	AnalyticsLogger.ENavActionType.CLICK_BUTTON
		);
        UIManager.instance.Open("UISceneDuel");
        UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.CHALLENGE;
        UIManager.instance.Open("UIFixedPlayerInfo");
    }
    #endregion

    public enum EMessType
    {
        BattleStart,
        BattleFinish,
    }
}
