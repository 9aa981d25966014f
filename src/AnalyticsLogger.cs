using System;
using System.Collections;
using System.Collections.Generic;
using Dobble.Net.PlayFabImpl.Game;
using LitJson;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Analytics;

// The game's analytics: each Log call sends a named event with its properties to Unity Analytics (and the debug log).
// headerProperties keeps the player's lifetime counters (TrackManager.cs).
public class AnalyticsLogger : MonoSingleton<AnalyticsLogger>
{
    public enum EScreenType
    {
        NA, ADVENTURES, APP_STORE_PAGE, ARENA, ARENA_CHANGE, ARENA_LEADERBOARD, ARENA_LIST, ARENA_REVENGE, BATTLE_SCENE, CHALLENGE,
        COLLECTION_DOBBLE, COLLECTION_POWER, CREDITS, CROSSPROMO_GAME_DETAILS_POPUP, CROSSPROMO_INTERSTITIAL_POPUP, CROSSPROMO_MORE_GAMES_POPUP,
        DAILY_QUEST, DAILY_REWARD_PAGE, DIALOG_BATTLE_BOX_INFO, DIALOG_BUY_BOX, DIALOG_BUY_ENERGY, DIALOG_BUY_GOLD, DIALOG_DOBBLE_DETAILS,
        DIALOG_DOBBLE_PREVIEW, DIALOG_DOBBLE_UPGRADE, DIALOG_DUEL_DRAW, DIALOG_DUEL_LOSE, DIALOG_DUEL_WIN, DIALOG_EDIT_PLAYER, DIALOG_GET_REWARD,
        DIALOG_NEW_DOBBLE, DIALOG_NEW_POWER, DIALOG_POWER_DETAILS, DIALOG_POWER_UPGRADE, DIALOG_PROFILE, DIALOG_PVE_LOSE, DIALOG_PVE_WIN,
        DIALOG_RATEME1, DIALOG_RATEME2, DIALOG_REFRESH_LOADING, EVENT, EVENT_DAILYSOLO, EVENT_GOLDRUSH, EXTERNAL_WEB_PAGE, FEEDBACK_POPUP,
        FREE_GEMS, FRIEND, GIFT_REWARD_PAGE, HELPSHIFT_FEEDBACK, KEY_REWARD, LEVELUP_DOBBLE, LEVELUP_POWER, LEVEL_SELECT, LEVEL_UP_PAGE,
        LOGIN_SCENE, LOGIN_THREE_OPTIONS, MAIN_MENU, OPEN_TREASURE_BOX, RESULTS_PVE_LOSE, RESULTS_PVE_WIN, SALE_POPUP_GEM, SALE_POPUP_GOLD,
        SALE_POPUP_PACK, SCREEN_FEEDBACK_DOBBLELEVEL_DOBBLE, SCREEN_FEEDBACK_DOBBLELEVEL_POWER, SCREEN_FEEDBACK_LEVEL_DOBBLE,
        SCREEN_FEEDBACK_LEVEL_POWER, SETTING, SETTING_FAQ, SETTING_PRIVACY, SETTING_TERMS, SHOP,
    }

    public enum ENavActionType
    {
        NA, BOOT_GAME, CLICK_BACK, CLICK_BOARD_GAME, CLICK_BUTTON, CLICK_CLOSE, CLICK_CURRENCY, CLICK_FACEBOOK_BUTTON, CLICK_FILTER_BOARD,
        CLICK_FILTER_FAMILY, CLICK_FILTER_FEATURED, CLICK_FILTER_GAMER, CLICK_INSTAGRAM_BUTTON, CLICK_LEARN_MORE, CLICK_LOGIN_WITH_FACEBOOK_BUTTON,
        CLICK_LOGIN_WITH_GUEST_BUTTON, CLICK_LOGIN_WITH_PLAYREAL_BUTTON, CLICK_MORE_GAMES, CLICK_PLAY_NOW, CLICK_RATE_LATER_BUTTON,
        CLICK_RATE_NO_BUTTON, CLICK_RATE_YES_BUTTON, CLICK_TILE, CLICK_TWITTER_BUTTON, CLICK_YOUTUBE_BUTTON, CLOSE_DIALOG, GAME_ENDS,
        PURCHASE_COMPLETE, TUTORIAL, WATCH_VIDEO_COMPLETE,
    }

    public enum EScreenContextType { NA, CROSSPROMO_INTERSTITIAL, CROSSPROMO_MORE_GAMES }

    public enum EScreenSubScreen { NA, CROSSPROMO_FILTER_BOARD, CROSSPROMO_FILTER_FAMILY, CROSSPROMO_FILTER_FEATURED, CROSSPROMO_FILTER_GAMER }

    public enum EContext
    {
        DAILY_REWARD, FRIEND_GIFT, GACHA_ARENA_BIG, GACHA_ARENA_GIANT, GACHA_ARENA_SMALL, GACHA_ARENA_STAR, GACHA_SHOP_BRONZE, GACHA_SHOP_FREE,
        GACHA_SHOP_GOLD, GACHA_SHOP_SILVER, GOLD_RUSH_ROUND_FINISH, GOLD_RUSH_TASK_FINISH, INVITED_PLAYER_LEVEL_3, KEY_REWARD, LEVEL_UP,
        LINK_SOCIAL_ACCOUNT_FACEBOOK, LINK_SOCIAL_ACCOUNT_PLAYREAL, MATCH_ARENA_START, MATCH_ARENA_STOP, MATCH_CHALLENGE_START,
        MATCH_CHALLENGE_STOP, OPEN_SOCIAL_CHANNEL_FACEBOOK, OPEN_SOCIAL_CHANNEL_INSTAGRAM, OPEN_SOCIAL_CHANNEL_TWITTER,
        OPEN_SOCIAL_CHANNEL_YOUTUBE, SHOP, SHOP_CARD_SALE, TIME, TUTORIAL_FREE_GEM, VIDEO_ADS,
    }

    public enum EItemFrom { FRIEND, IAP, INVENTORY, PAYING_PACK, REWARD, SHOP }

    public enum EItemTo { GAME, INVENTORY }

    public enum EGachaAction { OPEN }

    public enum EGachaSource { DAILY_GIFT, DAILY_QUEST, GOLD_RUSH_ROUND, NORMAL, PLAYER_LEVELUP, PVP_STAR_BOX, SHOP_FREE_BOX, SHOP_PURCHASE }

    public enum ESocialNetworkName { FACEBOOK, GUEST, PLAYREAL }

    public enum ESocialNetworkConnectFrom { ADD_FRIEND_SCREEN, DOBBLE_INFORMATION_SCREEN, LOGIN_PROMPT, LOGIN_SCREEN, SETTINGS_SCREEN }

    public enum ELaunchMethod { BOOT, NOTIFICATION }

    public enum EPauseType { NA }

    public enum ELoadingType { local_assets, server_sync }

    public enum EMilestoneType { ARENA, CHAPTER, DOBBLE_LEVEL, POWER_LEVEL, XP }

    public enum EEndMatchReason { COMPLETE, DRAW, FAIL, LOSE, WIN }

    public enum ELaunchMatchMethod { ARENA_BUTTON, MATCH_MAKING, PVE_MAP_SELECT, RETRY_MISSION, REVENGE_BUTTON }

    public enum ELaunchType { PVE_MODE, DUEL_MODE }

    public enum EWorldType { NA }

    public enum EMatchType { TUTORIAL, CLASSIC, SPEED, COMBOMASTER, ARENA }

    public enum ContentType { GAME_MODES }

    public enum AddType { VIDEO }

    public enum AdsDeniedReason { NA, NOT_READY }

    public enum AdsDeniedLogicReason { NA, DOUBLE_REWARD_DISABLED, ENERGY_IS_FULL, TUTORIAL_ARENA_NOT_FINISHED, TUTORIAL_ELEVEN_NOT_FINISHED }

    public enum FriendAction { Add, Ignore, Remove }

    public enum DebugMessageType { Error }

    public enum EInviteChannel { FACEBOOK }

    public enum EInvitePurpose { INSTALL }

    public class MatchStopStatisticsLog
    {
        public string MatchSessionId;
        public string MapId;
        public EEndMatchReason EndReason;
        public bool IsOnline;
        public EMatchType Mode;
        public bool IsRevenge;
        public int StarsEarned;
        public string Key_Unlock_Condition;
        public int key_Count;
        public string best_Reward_1;
        public string best_Reward_2;
        public string best_Reward_3;
        public TrackCollectionInfo collectionInfo;

        public void SetCollectionInfo(TrackCollectionInfo info)
        {
            collectionInfo = info;
        }
    }

    public class ItemUpgradeLog
    {
        public string UpgradeId;
        public string ItemId;
        public string ItemType;
        public int ItemLevelNext;
        public int UpgradeRequirementCards;
        public int UpgradeRequirementGold;
        public int AvailableCards;
        public int AvailableGold;
        public string ActionOnItem;
    }

    public HeaderProperties headerProperties = new HeaderProperties();
    public EScreenType lastScreenType = EScreenType.NA;
    public ENavActionType PreviousActionType = ENavActionType.NA;
    public string lastMatchSessionId;
    public string lastShopSessionId;
    public int lastArenaId;
    public int lastDuelPoint;

    private string _serverId = string.Empty;
    private string _userId = string.Empty;
    private float _sleepBegin;
    private float _sleepSeconds;
    private Dictionary<string, float> _timingEvents = new Dictionary<string, float>();

    public static string GetAdsContexId(string placementId)
    {
        return placementId;
    }

    public static AdsDeniedReason GetAdsDeniedReason(AdvertisementDeniedReason reason)
    {
        return reason == AdvertisementDeniedReason.NOT_READY ? AdsDeniedReason.NOT_READY : AdsDeniedReason.NA;
    }

    public void SetServerId(string serverId)
    {
        _serverId = serverId;
    }

    public void SetupUserId(string userId)
    {
        _userId = userId;
        headerProperties.generalHeader.user_id = userId;
    }

    public void SetupUserProperties(string playfabId, bool isNew)
    {
        headerProperties.generalHeader.playfab_id = playfabId;
        Send("user_properties", "playfab_id", playfabId, "is_new", isNew, "server_id", _serverId);
    }

    public void SetupInviterId(string inviterId)
    {
        headerProperties.generalHeader.invited_by = inviterId ?? string.Empty;
    }

    // A session id for a shop visit or a match, remembered as the last one of its kind.
    public string GetSessionId(string kind)
    {
        string id = string.Format("{0}_{1}_{2}", kind, _userId, DateTime.UtcNow.Ticks);
        if (kind == "ShopStart")
        {
            lastShopSessionId = id;
        }
        else if (kind == "MatchStart")
        {
            lastMatchSessionId = id;
        }
        return id;
    }

    public EMatchType GetMatchType(BattleData battleData)
    {
        switch (battleData.chapter)
        {
            case 0: return EMatchType.TUTORIAL;
            case 1: return EMatchType.CLASSIC;
            case 2: return EMatchType.SPEED;
            case 3: return EMatchType.COMBOMASTER;
            default: return EMatchType.ARENA;
        }
    }

    // Prices are logged in US dollars; other currencies are logged at face value.
    public float GetUSDPrice(float price, string currencyCode)
    {
        return price;
    }

    public void SleepBeginSeconds()
    {
        _sleepBegin = Time.realtimeSinceStartup;
    }

    public void SleepEndSeconds()
    {
        _sleepSeconds += Time.realtimeSinceStartup - _sleepBegin;
    }

    public void AutoUpload()
    {
        Send("session_start", "user_id", _userId, "time_asleep", _sleepSeconds);
    }

    // Keeps the profile's lifetime counters in the player's server data.
    public IEnumerator StartSyncLtdHeader()
    {
        UpdateUserDataRequest request = new UpdateUserDataRequest();
        request.Data = new Dictionary<string, string>();
        request.Data["TrackLtdHeader"] = JsonMapper.ToJson(UserProfile.current.gameInfo.trackLtdHeaderDic);
        bool done = false;
        SafePlayFabClientAPI.UpdateUserData(request, r => done = true, e => done = true, "SyncLtdHeader");
        while (!done)
        {
            yield return null;
        }
    }

    public void LogScreen(ENavActionType navAction)
    {
        PreviousActionType = navAction;
        Send("navigation", "nav_action", navAction);
    }

    public void LogScreen(EScreenType fromScreen, EScreenType toScreen, ENavActionType navAction = ENavActionType.NA,
        EScreenContextType context = EScreenContextType.NA, EScreenSubScreen subScreen = EScreenSubScreen.NA,
        string productName = null, bool isDigital = false, string tileSize = null, string tilePosition = null)
    {
        lastScreenType = toScreen;
        PreviousActionType = navAction;
        Send("navigation", "from", fromScreen, "to", toScreen, "nav_action", navAction, "context", context, "sub_screen", subScreen,
            "product_name", productName, "is_digital", isDigital, "tile_size", tileSize, "tile_position", tilePosition);
    }

    public void LogGetUseDrop(string playerId, bool isGet, EContext context, EItemFrom itemFrom, EItemTo itemTo, string contextID, string dest,
        string itemId, bool isCostHard, string virtualItemId, string virtualItemCategory, float value, string tx_id, string extra = "")
    {
        Send(isGet ? "item_get" : "item_use", "player_id", playerId, "context", context, "item_from", itemFrom, "item_to", itemTo,
            "context_id", contextID, "dest", dest, "item_id", itemId, "is_cost_hard", isCostHard, "virtual_item_id", virtualItemId,
            "virtual_item_category", virtualItemCategory, "value", value, "tx_id", tx_id, "extra", extra);
    }

    public void LogGetUseDrop(string player_id, bool get_item, EContext context, EItemFrom item_from, EItemTo item_to, string item_class,
        string item_grade, float item_count, string sequence_id, string currency_type)
    {
        LogGetUseDrop(player_id, get_item, context, item_from, item_to, null, null, item_class, false, item_grade, currency_type, item_count, sequence_id);
    }

    public void LogAdsDenied(AddType type, string contextId, AdsDeniedReason reason, AdsDeniedLogicReason logicReason = AdsDeniedLogicReason.NA)
    {
        Send("ads_denied", "type", type, "context_id", contextId, "reason", reason, "logic_reason", logicReason);
    }

    public void LogAppBootEvent(ELaunchMethod method, EPauseType pauseType, int pauseSeconds, string notificationType)
    {
        Send("app_boot", "launch_method", method, "pause_type", pauseType, "pause_seconds", pauseSeconds, "notification_type", notificationType);
    }

    public void LogContentUnlock(string contentId, ContentType type)
    {
        Send("content_unlock", "content_id", contentId, "type", type);
    }

    public void LogDailyQuestAvalible(string slot, string questId, string questType, string paraX, string paraY, int remainSeconds, string day, int arena)
    {
        Send("daily_quest_available", "slot", slot, "quest_id", questId, "type", questType, "para_x", paraX, "para_y", paraY,
            "remain_seconds", remainSeconds, "day", day, "arena", arena);
    }

    public void LogDailyQuestCompleted(string slot, string questId, string questType, string paraX, string paraY, int remainSeconds, string day, int arena)
    {
        Send("daily_quest_completed", "slot", slot, "quest_id", questId, "type", questType, "para_x", paraX, "para_y", paraY,
            "remain_seconds", remainSeconds, "day", day, "arena", arena);
    }

    public void LogDebug(bool isRetry, DebugMessageType type, string code, string message, string source)
    {
        Send("debug", "retry", isRetry, "type", type, "code", code, "message", message, "source", source);
    }

    public void LogFriendManagement(FriendAction action, int friendCount)
    {
        Send("friend_management", "action", action, "friend_count", friendCount);
    }

    public void LogGachaAction(EGachaAction action, string boxId, EContext context, EGachaSource source, string extra = "")
    {
        Send("gacha", "action", action, "box_id", boxId, "context", context, "source", source, "extra", extra);
    }

    public void LogInviteSent(EInviteChannel channel, EInvitePurpose purpose)
    {
        Send("invite_sent", "channel", channel, "purpose", purpose);
    }

    public void LogLoadingTime(EScreenType fromScreen, EScreenType toScreen, ELoadingType type, double seconds)
    {
        Send("loading_time", "from", fromScreen, "to", toScreen, "type", type, "seconds", seconds);
    }

    public void LogMatchStartEvent(string sessionId, string mapId, int launchType, int worldType, ELaunchMatchMethod method, bool isOnline,
        EMatchType mode, int have2MatchableRate, int duplicateWhenSwitchRate, int refillForDuplicationRate, int poolSize, int symbolCount,
        int angleMin, int angleMax, int sizeMin, int sizeMax, int energy, int cost, string skillId, string skillCost, bool isRevenge)
    {
        lastMatchSessionId = sessionId;
        Send("match_start", "session_id", sessionId, "map_id", mapId, "launch_type", launchType, "world_type", worldType, "method", method,
            "online", isOnline, "mode", mode, "pool_size", poolSize, "energy", energy, "cost", cost, "revenge", isRevenge);
    }

    public void LogMatchStopEvent(MatchStopStatisticsLog log)
    {
        Send("match_stop", "session_id", log.MatchSessionId, "map_id", log.MapId, "end_reason", log.EndReason, "online", log.IsOnline,
            "mode", log.Mode, "revenge", log.IsRevenge, "stars", log.StarsEarned, "keys", log.key_Count);
    }

    public void LogMilestoneEvent(EMilestoneType type, string milestone, int value = 0)
    {
        Send("milestone", "type", type, "milestone", milestone, "value", value);
    }

    public void LogShopItemFocus(string sessionId, string placement, string sku, float price, float priceUSD, int quantity, string currency,
        float revenueUSD, bool isFocus, bool isPurchased, bool isTransactionComplete, bool isValidated, bool isOutsideShop, bool isSandbox)
    {
        Send("shop_item", "session_id", sessionId, "placement", placement, "sku", sku, "price", price, "price_usd", priceUSD,
            "quantity", quantity, "currency", currency, "purchased", isPurchased, "complete", isTransactionComplete, "sandbox", isSandbox);
    }

    public void LogShopStartEvent(string sessionId, string from, string trackName)
    {
        lastShopSessionId = sessionId;
        Send("shop_start", "session_id", sessionId, "from", from, "track", trackName);
    }

    public void LogShopStopEvent(string sessionId)
    {
        Send("shop_stop", "session_id", sessionId);
    }

    public void LogSocialNetworkConenct(ESocialNetworkName network, ESocialNetworkConnectFrom from)
    {
        Send("social_connect", "network", network, "from", from);
    }

    public void LogTimingEventStart(string category, string name, string label)
    {
        _timingEvents[category + name + label] = Time.realtimeSinceStartup;
    }

    public void LogTimingEventEnd(string category, string name, string label)
    {
        float start;
        if (_timingEvents.TryGetValue(category + name + label, out start))
        {
            _timingEvents.Remove(category + name + label);
            Send("timing", "category", category, "name", name, "label", label, "seconds", Time.realtimeSinceStartup - start);
        }
    }

    public void LogUpgradeItem(ItemUpgradeLog log)
    {
        Send("item_upgrade", "upgrade_id", log.UpgradeId, "item_id", log.ItemId, "item_type", log.ItemType, "level_next", log.ItemLevelNext,
            "cards", log.UpgradeRequirementCards, "gold", log.UpgradeRequirementGold, "action", log.ActionOnItem);
    }

    // Sends the event, with the player's headers (TrackManager.cs) once the main scene has loaded the game's data.
    private void Send(string eventName, params object[] properties)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        for (int i = 0; i + 1 < properties.Length; i += 2)
        {
            object value = properties[i + 1];
            data[(string)properties[i]] = value is Enum ? value.ToString() : value;
        }
        if (Debugger.IsDEBUG)
        {
            Debugger.Log(string.Format("[Analytics] {0} {1}", eventName, JsonMapper.ToJson(data)));
        }
        if (UserProfile.current != null && Application.loadedLevelName == "MainScenes")
        {
            foreach (KeyValuePair<string, object> header in headerProperties.UpdatedState())
            {
                if (!data.ContainsKey(header.Key))
                {
                    data[header.Key] = header.Value;
                }
            }
        }
        Analytics.CustomEvent(eventName, data);
    }
}
