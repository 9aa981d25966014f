using System.Collections.Generic;

public class PVPBattleInfo
{
    public string id;
    public int gameId;
    public int themeId;
    public PVPBattleType BattleType;

    public string attackerId;
    public string attackerName;
    public string attackerPortrait;
    public int attackerLevel;
    public int attackerScore;
    public int attackerDuelPoint;
    public int attackerDuelPointVersion;
    public List<string> attackerDobbles = new List<string>();
    public List<int> attackerDobblesLevel = new List<int>();
    public List<string> attackerPowers = new List<string>();
    public List<int> attackerPowersLevel = new List<int>();

    public string defenderId;
    public string defenderName;
    public string defenderPortrait;
    public int defenderLevel;
    public int defenderScore;
    public int defenderDuelPoint;
    public int defenderDuelPointVersion;
    public List<string> defenderDobbles = new List<string>();
    public List<int> defenderDobblesLevel = new List<int>();
    public List<string> defenderPowers = new List<string>();
    public List<int> defenderPowersLevel = new List<int>();

    public long startTimestamp;
    public long endTimestamp;
    public string rivalId;
    public string winnerId;

    public List<ItemInfo> rewardItems = new List<ItemInfo>();
    public int rewardDuelPoint;
}
