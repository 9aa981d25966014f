using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetLastBattleDobbleInfoParameter : NetParameter
    {
        public string playfabId = string.Empty;
    }

    public class GetLastBattleDobbleInfoResult : NetResult
    {
        public List<Tuple<string, int>> dobbles = new List<Tuple<string, int>>();
        public List<Tuple<string, int>> powers = new List<Tuple<string, int>>();
    }

    public interface IGetLastBattleDobbleInfo : INetGameAPI<GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult, NetError>
    {
    }
}
