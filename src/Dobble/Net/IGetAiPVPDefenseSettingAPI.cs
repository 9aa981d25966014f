namespace Dobble.Net
{
    public class GetAiPVPDefenseSettingParameter : NetParameter
    {
    }

    public interface IGetAiPVPDefenseSettingAPI : INetGameAPI<GetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult, NetError>
    {
    }
}
