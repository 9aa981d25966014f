namespace Dobble.Net
{
    public class AiPVPOpenArenaBoxParameter : NetParameter
    {
        public bool isTutorial;
    }

    public class AiPVPOpenArenaBoxResult : NetResult
    {
        public int star;
        public AiPVPArenaBoxStatusInfo boxStatus;
        public MailInfo mail;
    }

    public interface IAiPVPOpenArenaBoxAPI : INetGameAPI<AiPVPOpenArenaBoxParameter, AiPVPOpenArenaBoxResult, NetError>
    {
    }
}
