using System.Collections.Generic;

namespace Dobble.Net
{
    public class SyncDataParameter : NetParameter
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

    public class SyncDataResult : NetResult
    {
    }

    public interface ISyncDataAPI : INetGameAPI<SyncDataParameter, SyncDataResult, NetError>
    {
    }
}
