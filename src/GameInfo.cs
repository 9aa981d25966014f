using System.Collections.Generic;

// The player's game state in the profile.
public class GameInfo
{
    public int gold;
    public int gem;
    public int energy;
    public int onlineEnergy;
    public int experience;
    public int level = 1;
    public int duelpoint;
    public int bestDuelPoint;
    public int pvpStar;
    public int pvpWin;
    public int pvpWinStreak;
    public int bestArenaRank;
    public int bestDailysoloRank;
    public int eventDailySoloPoint;
    public int skippedPlayerCount;
    public int purchaseCount;
    public int purchaseRevenue;
    public int levelRewardRecord;
    public int facebookInvitationSuccessCount;
    public long lastEnergyRechargeTime;
    public bool hasNewDobble;
    public string currentOpponentId = string.Empty;

    public Dictionary<string, DobbleInfo> dobbleInfos = new Dictionary<string, DobbleInfo>();
    public Dictionary<string, PowerInfo> powerInfos = new Dictionary<string, PowerInfo>();
    public Dictionary<string, SymbolInfo> symbolInfos = new Dictionary<string, SymbolInfo>();
    public Dictionary<string, InventoryItem> inventoryItems = new Dictionary<string, InventoryItem>();
    public Dictionary<string, MailInfo> mailInfos = new Dictionary<string, MailInfo>();
    public Dictionary<int, PVEProgressInfo> pveProgressInfos = new Dictionary<int, PVEProgressInfo>();
    public Dictionary<int, PVEChapterRewardRecordInfo> pveChapterRewardRecords = new Dictionary<int, PVEChapterRewardRecordInfo>();
    public Dictionary<string, PVPBattleInfo> pvpBattleInfos = new Dictionary<string, PVPBattleInfo>();
    public Dictionary<string, PVPBattleInfo> pvpBattleRecords = new Dictionary<string, PVPBattleInfo>();
    public Dictionary<int, AiPVPBattleResultInfo> aiPvpAttackInfos = new Dictionary<int, AiPVPBattleResultInfo>();
    public Dictionary<int, AiPVPBattleResultInfo> aiPvpDefenseInfos = new Dictionary<int, AiPVPBattleResultInfo>();
    public Dictionary<string, RateStatusInfo> rateStatusInfos = new Dictionary<string, RateStatusInfo>();
    public Dictionary<string, int> trackLtdHeaderDic = new Dictionary<string, int>();
    public List<string> defenseDobbleIds = new List<string>();
    public List<string> defensePowerIds = new List<string>();
    public List<string> listStoreActivities = new List<string>();
    public List<FacebookInvitationRewardInfo> facebookInvitationRewardInfos = new List<FacebookInvitationRewardInfo>();

    public LoginRewardInfo loginRewardInfo = new LoginRewardInfo();
    public RestoreProductInfo restoreProductInfo = new RestoreProductInfo();
    public PowerEquipedInfo powerEquipedInfos = new PowerEquipedInfo();
    public AiPVPArenaBoxStatusInfo arenaBoxStatusInfo;
    public NotificationStatusInfo notificationStatusInfo;
}
