using System.Collections.Generic;

namespace Dobble.Net
{
    public class AiPVPDefenseSettingResult : NetResult
    {
        public List<string> dobbleIds = new List<string>();
        public List<string> powerIds = new List<string>();
    }

    public interface ISetAiPVPDefenseSettingAPI : INetGameAPI<SetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult, NetError>
    {
    }
}
