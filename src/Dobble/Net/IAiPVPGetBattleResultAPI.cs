using System.Collections.Generic;

namespace Dobble.Net
{
    public class AiPVPGetBattleResultParameter : NetParameter
    {
    }

    public class AiPVPGetBattleResultResult : NetResult
    {
        public UserDataTemplate userData;
        public AiPVPArenaBoxStatusInfo boxStatus;
        public Dictionary<int, AiPVPBattleResultInfo> attackInfos = new Dictionary<int, AiPVPBattleResultInfo>();
        public Dictionary<int, AiPVPBattleResultInfo> defenseInfos = new Dictionary<int, AiPVPBattleResultInfo>();
        public Dictionary<int, ArenaBoxEarnBoxStatusInfo> battleBoxStatus;
        public int battleBoxRecord;
    }

    public interface IAiPVPGetBattleResultAPI : INetGameAPI<AiPVPGetBattleResultParameter, AiPVPGetBattleResultResult, NetError>
    {
    }
}
