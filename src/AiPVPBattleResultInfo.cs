using System.Collections.Generic;

public class AiPVPBattleResultInfo
{
    public AiPVPPlayerInfo attackerInfo;
    public AiPVPPlayerInfo defenderInfo;
    public AiBattleInfo defenderAiInfo;
    public AiPVPGameInfo gameInfo;
    public List<ItemInfo> rewards = new List<ItemInfo>();
}
