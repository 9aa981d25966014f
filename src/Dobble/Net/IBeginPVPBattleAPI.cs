using System.Collections.Generic;

namespace Dobble.Net
{
    public class BeginPVPBattleParameter : NetParameter
    {
        public string rivalId = string.Empty;
        public int gameId;
        public int themeId;
        public int battleType;
        public int score;
        public List<string> dobbles = new List<string>();
        public List<string> powers = new List<string>();
    }

    public class BeginPVPBattleResult : NetResult
    {
        public PVPBattleInfo battle;
        public string rivalNotificationId;
    }

    public interface IBeginPVPBattleAPI : INetGameAPI<BeginPVPBattleParameter, BeginPVPBattleResult, NetError>
    {
    }
}
