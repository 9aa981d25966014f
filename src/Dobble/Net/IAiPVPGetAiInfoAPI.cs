namespace Dobble.Net
{
    public class AiPVPGetAiInfoResult : NetResult
    {
        public AiPVPPlayerInfo playerInfo;
        public AiBattleInfo aiInfo;
    }

    public interface IAiPVPGetAiInfoAPI : INetGameAPI<AiPVPGetAiInfoParameter, AiPVPGetAiInfoResult, NetError>
    {
    }
}
