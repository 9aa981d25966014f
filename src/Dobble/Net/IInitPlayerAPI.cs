using System.Collections.Generic;

namespace Dobble.Net
{
    public class InitPlayerParameter : NetParameter
    {
        public Dictionary<int, PVEProgressInfo> progresses;
        public int? experience;
        public int? level;
        public int? gold;
        public int? energy;
        public Dictionary<string, DobbleInfo> dobbles;
        public Dictionary<string, PowerInfo> powers;
        public Dictionary<string, SymbolInfo> symbols;
        public string nickname = string.Empty;
    }

    public class InitPlayerResult : NetResult
    {
    }

    public interface IInitPlayerAPI : INetGameAPI<InitPlayerParameter, InitPlayerResult, NetError>
    {
    }
}
