namespace Dobble.Net
{
    public class EndPVPBotBattleParameter : NetParameter
    {
        public PVPBattleInfo battle;
    }

    public class EndPVPBotBattleResult : NetResult
    {
        public MailInfo mail;
        public int? playerDuelPoint;
        public string winnerId;
    }

    public interface IEndPVPBotBattleAPI : INetGameAPI<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError>
    {
    }
}
