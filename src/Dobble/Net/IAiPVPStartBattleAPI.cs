namespace Dobble.Net
{
    public class AiPVPStartBattleParameter : NetParameter
    {
    }

    public class AiPVPStartBattleResult : NetResult
    {
    }

    public interface IAiPVPStartBattleAPI : INetGameAPI<AiPVPStartBattleParameter, AiPVPStartBattleResult, NetError>
    {
    }
}
