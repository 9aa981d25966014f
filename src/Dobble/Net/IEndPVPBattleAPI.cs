using System.Collections.Generic;

namespace Dobble.Net
{
    public class EndPVPBattleParameter : NetParameter
    {
        public string battleId = string.Empty;
        public int battleType;
        public int score;
        public List<string> dobbles = new List<string>();
        public List<string> powers = new List<string>();
        public string themeId = string.Empty;
    }

    public class EndPVPBattleResult : NetResult
    {
        public MailInfo mail;
        public int? playerDuelPoint;
        public string winnerId;
        public string rivalNotificationId;
    }

    public interface IEndPVPBattleAPI : INetGameAPI<EndPVPBattleParameter, EndPVPBattleResult, NetError>
    {
    }
}
