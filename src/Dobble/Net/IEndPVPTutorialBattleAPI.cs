namespace Dobble.Net
{
    public class EndPVPTutorialBattleParameter : NetParameter
    {
    }

    public class EndPVPTutorialBattleResult : NetResult
    {
        public MailInfo mail;
        public int? playerDuelPoint;
    }

    public interface IEndPVPTutorialBattleAPI : INetGameAPI<EndPVPTutorialBattleParameter, EndPVPTutorialBattleResult, NetError>
    {
    }
}
