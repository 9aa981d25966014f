using System.Collections;
using System.Collections.Generic;
using Dobble.Net;

// The arena's server facade: each Run* coroutine sends one server call and raises its onFinish* event.
public class PVPProxyManager : MonoSingleton<PVPProxyManager>
{
    public delegate void FinishGetBattleResult(UserDataTemplate userData, AiPVPArenaBoxStatusInfo boxStatus,
        Dictionary<int, AiPVPBattleResultInfo> attackInfos, Dictionary<int, AiPVPBattleResultInfo> defenseInfos,
        Dictionary<int, ArenaBoxEarnBoxStatusInfo> battleBoxStatus, int battleBoxRecord, ErrorCode e);

    public event FinishGetBattleResult onFinishGetBattleResult;
    public event Callback<string, int?, int?, ErrorCode> onFinishPVPMatch;
    public event Callback<AiPVPPlayerInfo, AiBattleInfo, ErrorCode> onFinishGetAiBattleInfo;
    public event Callback<int, Dictionary<int, ArenaBoxEarnBoxStatusInfo>, Dictionary<string, GoldRushEventStatusInfo>, ErrorCode> onFinishUploadBattleResult;
    public event Callback<int, AiPVPArenaBoxStatusInfo, MailInfo, ErrorCode> onFinishOpenArenaBox;
    public event Callback<int, int> onFinishGetAdReward;
    public event Callback<int, MailInfo> onFinishGetLevelUpReward;
    public event Callback<List<ItemInfo>, List<InventoryItem>> onFinishGetMailAttachment;
    public event Callback<Dictionary<int, ArenaBoxEarnBoxStatusInfo>, ErrorCode> onFinishOpenBattleBox;
    public event Callback<Dictionary<int, ArenaBoxEarnBoxStatusInfo>, MailInfo, int, ErrorCode> onFinishGetBattleBoxReward;
    public event Callback<Dictionary<int, ArenaBoxEarnBoxStatusInfo>, ErrorCode> onFinishSpeedUpBattleBox;
    public event Callback<List<string>, List<string>, ErrorCode> onFinishGetAiPVPDefenseSetting;
    public event Callback<List<string>, List<string>, ErrorCode> onFinishSetAiPVPDefenseSetting;

    static ErrorCode Code(NetError error)
    {
        return error == null ? ErrorCode.None : error.code;
    }

    public IEnumerator RunGetBattleResult()
    {
        var async = NetworkManager.instance.SendMessage<IAiPVPGetBattleResultAPI, AiPVPGetBattleResultParameter, AiPVPGetBattleResultResult>(new AiPVPGetBattleResultParameter());
        yield return async;
        if (async.hasError)
        {
            yield break;
        }
        AiPVPGetBattleResultResult r = async.result;
        UserProfile.current.gameInfo.aiPvpAttackInfos = r.attackInfos;
        UserProfile.current.gameInfo.aiPvpDefenseInfos = r.defenseInfos;
        if (onFinishGetBattleResult != null)
        {
            onFinishGetBattleResult(r.userData, r.boxStatus, r.attackInfos, r.defenseInfos, r.battleBoxStatus, r.battleBoxRecord, ErrorCode.None);
        }
    }

    // Asks for an opponent; the one shown now (if any) is named so that the server skips it.
    public IEnumerator RunPVPMatch()
    {
        PVPActiveMatchParameter param = new PVPActiveMatchParameter();
        if (!string.IsNullOrEmpty(UserProfile.current.gameInfo.currentOpponentId))
        {
            param.deffenderIDList.Add(UserProfile.current.gameInfo.currentOpponentId);
        }
        var async = NetworkManager.instance.SendMessage<IPVPActiveMatchAPI, PVPActiveMatchParameter, PVPActiveMatchResult>(param);
        yield return async;
        if (!async.hasError && onFinishPVPMatch != null)
        {
            onFinishPVPMatch(async.result.opponentId, async.result.skipCount, async.result.gold, ErrorCode.None);
        }
    }

    public IEnumerator RunGetAIInfo(string userId)
    {
        AiPVPGetAiInfoParameter param = new AiPVPGetAiInfoParameter();
        param.userId = userId;
        var async = NetworkManager.instance.SendMessage<IAiPVPGetAiInfoAPI, AiPVPGetAiInfoParameter, AiPVPGetAiInfoResult>(param);
        yield return async;
        if (!async.hasError && onFinishGetAiBattleInfo != null)
        {
            onFinishGetAiBattleInfo(async.result.playerInfo, async.result.aiInfo, ErrorCode.None);
        }
    }

    public IEnumerator RunPVPStartBattle()
    {
        yield return NetworkManager.instance.SendMessage<IAiPVPStartBattleAPI, AiPVPStartBattleParameter, AiPVPStartBattleResult>(new AiPVPStartBattleParameter());
    }

    public IEnumerator RunUpLoadBattleResult(List<ItemInfo> playerReward, List<ItemInfo> opponentReward, AiPVPPlayerInfo attackerInfo,
        AiPVPPlayerGameInfo gameInfo, AiPVPPlayerInfo defenderInfo, AiBattleInfo defenderAiInfo,
        string modeId, string themeId, string symbolId, ChallengeType battleType)
    {
        AiPVPUploadBattleResultParameter param = new AiPVPUploadBattleResultParameter();
        param.battleType = battleType;
        param.attackerInfo = attackerInfo;
        param.defenderInfo = defenderInfo;
        param.defenderAiInfo = defenderAiInfo ?? new AiBattleInfo();
        param.trackGameInfo = BattleManager.Instance.trackCollectionInfo;
        param.modeId = modeId;
        param.themeId = themeId;
        param.playerReward = playerReward;
        param.opponentReward = opponentReward;
        param.isTutorial = MonoSingleton<TutorialManager>.instance.IsInTutorial;
        foreach (ItemInfo item in opponentReward)
        {
            if (item.type == ItemType.DuelPoint)
            {
                param.reducedDuelPoint += item.count;
            }
        }
        var async = NetworkManager.instance.SendMessage<IAiPVPUploadBattleResultAPI, AiPVPUploadBattleResultParameter, AiPVPUploadBattleResultResult>(param);
        yield return async;
        if (onFinishUploadBattleResult == null)
        {
            yield break;
        }
        if (async.hasError)
        {
            onFinishUploadBattleResult(0, null, null, Code(async.error));
        }
        else
        {
            onFinishUploadBattleResult(async.result.battleBoxRecord, async.result.battleBoxStatus, async.result.goldRushStatus, ErrorCode.None);
        }
    }

    public IEnumerator RunUpLoadRateStatusInfo(Dictionary<string, RateStatusInfo> statuses)
    {
        UploadRateStatusesParameter param = new UploadRateStatusesParameter();
        param.statuses = statuses;
        yield return NetworkManager.instance.SendMessage<IUploadRateStatusesAPI, UploadRateStatusesParameter, UploadRateStatusesResult>(param);
    }

    // Opens the star box; its contents come by mail, which is then opened too.
    public IEnumerator RunPVPOpenBox(bool checkTutorial)
    {
        AiPVPOpenArenaBoxParameter param = new AiPVPOpenArenaBoxParameter();
        param.isTutorial = checkTutorial;
        var async = NetworkManager.instance.SendMessage<IAiPVPOpenArenaBoxAPI, AiPVPOpenArenaBoxParameter, AiPVPOpenArenaBoxResult>(param);
        yield return async;
        if (async.hasError)
        {
            yield break;
        }
        if (onFinishOpenArenaBox != null)
        {
            onFinishOpenArenaBox(async.result.star, async.result.boxStatus, async.result.mail, ErrorCode.None);
        }
        yield return StartCoroutine(RunGetMailAttachMent(async.result.mail));
    }

    public IEnumerator RunSetDeffendSetting(List<string> dobbles, List<string> powers)
    {
        SetAiPVPDefenseSettingParameter param = new SetAiPVPDefenseSettingParameter();
        param.dobbleIds = dobbles ?? new List<string>();
        param.powerIds = powers ?? new List<string>();
        var async = NetworkManager.instance.SendMessage<ISetAiPVPDefenseSettingAPI, SetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult>(param);
        yield return async;
        if (!async.hasError)
        {
            UserProfile.current.gameInfo.defenseDobbleIds = async.result.dobbleIds;
            UserProfile.current.gameInfo.defensePowerIds = async.result.powerIds;
        }
        if (onFinishSetAiPVPDefenseSetting != null)
        {
            onFinishSetAiPVPDefenseSetting(param.dobbleIds, param.powerIds, Code(async.error));
        }
    }

    public IEnumerator RunGetDeffendSetting()
    {
        var async = NetworkManager.instance.SendMessage<IGetAiPVPDefenseSettingAPI, GetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult>(new GetAiPVPDefenseSettingParameter());
        yield return async;
        if (onFinishGetAiPVPDefenseSetting == null)
        {
            yield break;
        }
        if (async.hasError)
        {
            onFinishGetAiPVPDefenseSetting(new List<string>(), new List<string>(), Code(async.error));
        }
        else
        {
            onFinishGetAiPVPDefenseSetting(async.result.dobbleIds, async.result.powerIds, ErrorCode.None);
        }
    }

    public IEnumerator RunGetPVPVideoReward(int gold, int experience)
    {
        GetPvpVideoRewardParameter param = new GetPvpVideoRewardParameter();
        param.goldnum = gold;
        param.experience = experience;
        var async = NetworkManager.instance.SendMessage<IGetPvpVideoRewardAPI, GetPvpVideoRewardParameter, GetPvpVideoRewardResult>(param);
        yield return async;
        if (!async.hasError && onFinishGetAdReward != null)
        {
            onFinishGetAdReward(async.result.gold, async.result.experience);
        }
    }

    // The level-up reward comes by mail, which is then opened too.
    public IEnumerator RunGetLevelUpReward()
    {
        var async = NetworkManager.instance.SendMessage<IGetLevelUpRewardAPI, GetLevelUpRewardParameter, GetLevelUpRewardResult>(new GetLevelUpRewardParameter());
        yield return async;
        if (async.hasError)
        {
            yield break;
        }
        if (onFinishGetLevelUpReward != null)
        {
            onFinishGetLevelUpReward(async.result.level, async.result.mail);
        }
        yield return StartCoroutine(RunGetMailAttachMent(async.result.mail));
    }

    public IEnumerator RunTutorialAddStar(int star, Callback<int> onFinish)
    {
        TutorialAddStarParameter param = new TutorialAddStarParameter();
        param.star = star;
        var async = NetworkManager.instance.SendMessage<ITutorialAddStarAPI, TutorialAddStarParameter, TutorialAddStarResult>(param);
        yield return async;
        if (!async.hasError)
        {
            UserProfile.current.gameInfo.pvpStar = async.result.star;
            if (onFinish != null)
            {
                onFinish(async.result.star);
            }
        }
    }

    public IEnumerator RunGetGem(int gem, Callback<int> onFinish)
    {
        AddTutorialGemParameter param = new AddTutorialGemParameter();
        param.gem = gem;
        var async = NetworkManager.instance.SendMessage<IAddTutorialGemAPI, AddTutorialGemParameter, AddTutorialGemResult>(param);
        yield return async;
        if (!async.hasError)
        {
            UserProfileManager.instance.UpdateGem(async.result.nowCurrentPlayerHC);
            if (onFinish != null)
            {
                onFinish(async.result.nowCurrentPlayerHC);
            }
        }
    }

    public IEnumerator RunOpenBattleBox(int slot)
    {
        BattleBoxParameter param = new BattleBoxParameter();
        param.slot = slot;
        var async = NetworkManager.instance.SendMessage<IOpenBattleBoxAPI, BattleBoxParameter, BattleBoxResult>(param);
        yield return async;
        if (onFinishOpenBattleBox != null)
        {
            onFinishOpenBattleBox(async.hasError ? null : async.result.battleBoxStatus, Code(async.error));
        }
    }

    public IEnumerator RunAccelerateBattleBox(int slot, float milliseconds)
    {
        BattleBoxParameter param = new BattleBoxParameter();
        param.slot = slot;
        param.accelerateTime = milliseconds;
        var async = NetworkManager.instance.SendMessage<IAccelerateBattleBoxAPI, BattleBoxParameter, BattleBoxResult>(param);
        yield return async;
        if (onFinishSpeedUpBattleBox != null)
        {
            onFinishSpeedUpBattleBox(async.hasError ? null : async.result.battleBoxStatus, Code(async.error));
        }
    }

    public IEnumerator RunGetBattleBoxReward(int slot, int gem)
    {
        BattleBoxParameter param = new BattleBoxParameter();
        param.slot = slot;
        param.gem = gem;
        var async = NetworkManager.instance.SendMessage<IGetBattleBoxRewardAPI, BattleBoxParameter, BattleBoxResult>(param);
        yield return async;
        if (onFinishGetBattleBoxReward == null)
        {
            yield break;
        }
        if (async.hasError)
        {
            onFinishGetBattleBoxReward(null, null, gem, Code(async.error));
        }
        else
        {
            onFinishGetBattleBoxReward(async.result.battleBoxStatus, async.result.mail, async.result.gem, ErrorCode.None);
        }
    }

    public IEnumerator RunGetMailAttachMent(MailInfo mail)
    {
        GetMailAttachmentsParameter param = new GetMailAttachmentsParameter();
        param.mailIds.Add(mail.uniqueKey);
        var async = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(param);
        yield return async;
        if (!async.hasError && onFinishGetMailAttachment != null)
        {
            onFinishGetMailAttachment(async.result.items, async.result.inventoryItems);
        }
    }

    public IEnumerator GetKeyBoxReward(bool isTutorial, List<ItemInfo> rewards, Callback<List<ItemInfo>, List<InventoryItem>> onFinish)
    {
        GetKeyBoxRewardParameter param = new GetKeyBoxRewardParameter();
        param.isTutorial = isTutorial;
        param.rewardItems = rewards;
        var async = NetworkManager.instance.SendMessage<IGetKeyBoxRewardAPI, GetKeyBoxRewardParameter, GetKeyBoxRewardResult>(param);
        yield return async;
        if (!async.hasError && onFinish != null)
        {
            onFinish(async.result.items, async.result.inventoryItems);
        }
    }

    public IEnumerator BuyKeyReward(int gemCost, Callback<int> onFinish)
    {
        BuyKeyRewardParameter param = new BuyKeyRewardParameter();
        param.gem = gemCost;
        var async = NetworkManager.instance.SendMessage<IBuyKeyRewardAPI, BuyKeyRewardParameter, BuyKeyRewardResult>(param);
        yield return async;
        if (!async.hasError && onFinish != null)
        {
            onFinish(async.result.gem);
        }
    }

    public void UploadKeyTutorialStatus(bool isFinished, Callback onFinish = null)
    {
        StartCoroutine(RunUploadKeyTutorialStatus(isFinished, onFinish));
    }

    IEnumerator RunUploadKeyTutorialStatus(bool isFinished, Callback onFinish)
    {
        UploadKeyTutorialStatusParameter param = new UploadKeyTutorialStatusParameter();
        param.isFinished = isFinished;
        var async = NetworkManager.instance.SendMessage<IUploadKeyTutorialStatusAPI, UploadKeyTutorialStatusParameter, UploadKeyTutorialStatusResult>(param);
        yield return async;
        if (!async.hasError)
        {
            // the client's copy of the server's flag, which the login reads
            RewardSystemController.instance.isFinishKeyRewardTutorial = isFinished;
        }
        if (!async.hasError && onFinish != null)
        {
            onFinish();
        }
    }

    public IEnumerator GetServerTime(Callback<long> onFinish)
    {
        var async = NetworkManager.instance.SendMessage<IGetServerTimeAPI, GetServerTimeParameter, GetServerTimeResult>(new GetServerTimeParameter());
        yield return async;
        if (!async.hasError && onFinish != null)
        {
            onFinish(async.result.serverTime);
        }
    }

    // Sends the profile's progress as the sync does.
    public void SyncUserProfile()
    {
        GameInfo info = UserProfile.current.gameInfo;
        SyncDataParameter param = new SyncDataParameter();
        param.experience = info.experience;
        param.level = info.level;
        param.gold = info.gold;
        param.energy = info.energy;
        param.dobbles = info.dobbleInfos;
        param.powers = info.powerInfos;
        NetworkManager.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(param);
    }

    public IEnumerator UpdateUsername(string username, Callback onSuccess = null, Callback<ErrorCode> onError = null)
    {
        UpdateUsernameParameter param = new UpdateUsernameParameter();
        param.username = username;
        var async = NetworkManager.instance.SendMessage<IUpdateUsernameAPI, UpdateUsernameParameter, UpdateUsernameResult>(param, null, null, false);
        yield return async;
        if (async.hasError)
        {
            if (onError != null)
            {
                onError(async.error.code);
            }
        }
        else if (onSuccess != null)
        {
            onSuccess();
        }
    }
}
