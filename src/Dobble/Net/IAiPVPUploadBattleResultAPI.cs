using System.Collections.Generic;

namespace Dobble.Net
{
    public class AiPVPUploadBattleResultResult : NetResult
    {
        public int battleBoxRecord;
        public Dictionary<int, ArenaBoxEarnBoxStatusInfo> battleBoxStatus;
        public Dictionary<string, GoldRushEventStatusInfo> goldRushStatus = new Dictionary<string, GoldRushEventStatusInfo>();
    }

    public interface IAiPVPUploadBattleResultAPI : INetGameAPI<AiPVPUploadBattleResultParameter, AiPVPUploadBattleResultResult, NetError>
    {
    }
}
