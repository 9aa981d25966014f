using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class InitializePlayerAPI : PlayFabAPI<InitializePlayerParameter, InitializePlayerResult>, IInitializePlayerAPI
    {
        protected override void Run(InitializePlayerParameter param, AsyncResult<InitializePlayerParameter, InitializePlayerResult, NetError> async)
        {
            CloudScript(async, "initializePlayer", ParameterHelper.ToParamData(param), Read);
        }

        // The player's state as the server keeps it (the initializePlayer answer).
        static void Read(JsonData data, InitializePlayerResult result)
        {
            JsonData currency = data["VirtualCurrency"];
            JsonData stats = data["Statistics"];
            JsonData userData = data["UserData"];

            result.gold = Number(currency, "SC");
            result.gem = Number(currency, "HC");
            result.onlineEnergy = Number(currency, "AP");
            result.experience = Number(stats, "Experience");
            result.duelPoint = Number(stats, "DuelPoint");
            result.pvpWin = Number(stats, "PVPWin");
            result.bestDuelPoint = Number(stats, "BestDuelPoint");
            result.bestArenaRank = Number(stats, "BestArenaRank");
            result.bestDailySoloRank = Number(stats, "BestDailySoloRank");
            result.pvpStar = Number(stats, "DobbleStar");
            result.eventDailySoloPoint = Number(stats, "EventDailySoloPoint");
            result.skippedPlayerCount = Number(stats, "SkippedPlayerCount");
            result.purchaseCount = Number(stats, "PurchaseCount");
            result.purchaseRevenue = Number(stats, "PurchaseRevenue");
            result.levelRewardRecord = Number(stats, "LevelRewardRecord");
            result.winStreak = Number(stats, "WinStreak") ?? 0;
            result.serverTime = (long)data["ServerTime"];

            if (Has(data, "PVEProgress")) result.pveProgressInfos = DataModelHelper.ToPVEProgressInfoDictionary(null, data["PVEProgress"]);
            if (Has(data, "Dobbles")) result.dobbleInfos = DataModelHelper.ToDobbleInfoDictionary(null, data["Dobbles"]);
            if (Has(data, "Powers")) result.powerInfos = DataModelHelper.ToPowerInfoDictionary(null, data["Powers"]);
            if (Has(data, "Symbols")) result.symbolInfos = DataModelHelper.ToSymbolInfoDictionary(null, data["Symbols"]);

            List<ItemInfo> special = new List<ItemInfo>();
            List<InventoryItem> inventory = new List<InventoryItem>();
            DataModelHelper.GetMailAttachments(data, special, inventory);
            result.inventoryItems = new Dictionary<string, InventoryItem>();
            foreach (InventoryItem item in inventory)
            {
                result.inventoryItems[item.uid] = item;
            }

            result.nickname = Has(userData, "NickName") ? (string)userData["NickName"] : null;
            result.iconId = Has(userData, "IconId") ? (string)userData["IconId"] : null;
            result.iconUrl = Has(userData, "IconUrl") ? (string)userData["IconUrl"] : null;
            if (Has(userData, "RateStatus")) result.rateStatusInfos = DataModelHelper.ToRateStatusInfoDictionary(null, JsonMapper.ToObject((string)userData["RateStatus"]));
            if (Has(userData, "DailyMissionStatus")) result.dailyMissionStatus = DataModelHelper.ToDailyMissionStatusInfo(null, JsonMapper.ToObject((string)userData["DailyMissionStatus"]));
            if (Has(userData, "DobbleUsedRecord"))
            {
                JsonData used = JsonMapper.ToObject((string)userData["DobbleUsedRecord"]);
                result.dobbleUsedList = new List<string>();
                for (int i = 0; i < used.Count; i++)
                {
                    result.dobbleUsedList.Add((string)used[i]);
                }
            }

            result.loginRewardInfo = new LoginRewardInfo();
            if (Has(data, "LoginReward"))
            {
                result.loginRewardInfo.dayIndex = Number(data["LoginReward"], "dayIndex") ?? 0;
                result.loginRewardInfo.nextGetRewardTimestamp = Has(data["LoginReward"], "nextGetRewardTimestamp") ? (long)data["LoginReward"]["nextGetRewardTimestamp"] : 0;
            }
            result.notificationStatusInfo = Has(data, "NotificationStatus") ? DataModelHelper.ToNotificationStatusInfo(null, data["NotificationStatus"]) : new NotificationStatusInfo();
            result.hasGetFacebookReward = Has(data, "SocialRewards") && Has(data["SocialRewards"], "Facebook");
            result.hasGetPlayRealReward = Has(data, "SocialRewards") && Has(data["SocialRewards"], "PlayReal");
            result.isFinishKeyRewardTutorial = (bool)data["KeyRewardTutorial"];
            if (Has(data, "TutorialProgress"))
            {
                result.tutorialProgressInfo = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(data["TutorialProgress"].ToJson());
            }

            // The arena's records live with the arena's own calls; a signed-in player starts with none here.
            result.defenseDobbleIds = new List<string>();
            result.defensePowerIds = new List<string>();
            result.aiPvpAttackInfos = new Dictionary<int, AiPVPBattleResultInfo>();
            result.aiPvpDefenseInfos = new Dictionary<int, AiPVPBattleResultInfo>();
            result.arenaBoxStatusInfo = new AiPVPArenaBoxStatusInfo();
            result.trackLtdHeaderDic = new Dictionary<string, int>();
            if (Has(userData, "TrackLtdHeader"))
            {
                JsonData ltd = JsonMapper.ToObject((string)userData["TrackLtdHeader"]);
                foreach (string key in ltd.Keys)
                {
                    result.trackLtdHeaderDic[key] = (int)ltd[key];
                }
            }
        }
    }
}
