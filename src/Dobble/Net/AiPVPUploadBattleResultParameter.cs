using System.Collections.Generic;

namespace Dobble.Net
{
    public class AiPVPUploadBattleResultParameter : NetParameter
    {
        public ChallengeType battleType;
        public AiPVPPlayerInfo attackerInfo;
        public AiPVPPlayerInfo defenderInfo;
        public TrackCollectionInfo trackGameInfo;
        public AiBattleInfo defenderAiInfo;
        public string modeId = string.Empty;
        public string themeId = string.Empty;
        public int reducedDuelPoint;
        public List<ItemInfo> playerReward = new List<ItemInfo>();
        public List<ItemInfo> opponentReward = new List<ItemInfo>();
        public bool isTutorial;
    }
}
