using System.Collections.Generic;

namespace Dobble.Net
{
    public class InitializePlayerParameter : NetParameter
    {
        public Dictionary<int, PVEProgressInfo> progresses;
        public int? experience;
        public int? level;
        public int? gold;
        public int? energy;
        public Dictionary<string, DobbleInfo> dobbles;
        public Dictionary<string, PowerInfo> powers;
        public Dictionary<string, SymbolInfo> symbols;
        public Dictionary<string, object> tutorialProgress;
    }

    public class InitializePlayerResult : NetResult
    {
        public int? gold;
        public int? gem;
        public int? onlineEnergy;
        public int? experience;
        public int? duelPoint;
        public int? pvpWin;
        public int? bestDuelPoint;
        public int? bestArenaRank;
        public int? bestDailySoloRank;
        public int? pvpStar;
        public int? eventDailySoloPoint;
        public int? skippedPlayerCount;
        public int? purchaseCount;
        public int? purchaseRevenue;
        public int? levelRewardRecord;
        public long? serverTime;
        public Dictionary<int, PVEProgressInfo> pveProgressInfos;
        public Dictionary<int, PVEChapterRewardRecordInfo> pveChapterRewardRecords;
        public Dictionary<string, DobbleInfo> dobbleInfos;
        public Dictionary<string, PowerInfo> powerInfos;
        public Dictionary<string, SymbolInfo> symbolInfos;
        public Dictionary<string, InventoryItem> inventoryItems;
        public string nickname;
        public string iconId;
        public string iconUrl;
        public LoginRewardInfo loginRewardInfo;
        public List<string> defenseDobbleIds;
        public List<string> defensePowerIds;
        public Dictionary<int, AiPVPBattleResultInfo> aiPvpAttackInfos;
        public Dictionary<int, AiPVPBattleResultInfo> aiPvpDefenseInfos;
        public AiPVPArenaBoxStatusInfo arenaBoxStatusInfo;
        public string currentOpponentId;
        public Dictionary<string, RateStatusInfo> rateStatusInfos;
        public Dictionary<string, int> trackLtdHeaderDic;
        public NotificationStatusInfo notificationStatusInfo;
        public int winStreak;
        public DailyMissionsStatus dailyMissionStatus;
        public List<string> dobbleUsedList;
        public bool isFinishKeyRewardTutorial;
        public bool hasGetPlayRealReward;
        public bool hasGetFacebookReward;
        public Dictionary<string, object> tutorialProgressInfo;
    }

    public interface IInitializePlayerAPI : INetGameAPI<InitializePlayerParameter, InitializePlayerResult, NetError>
    {
    }
}
