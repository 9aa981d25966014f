using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetAiPVPDefenseSettingAPI : PlayFabAPI<GetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult>, IGetAiPVPDefenseSettingAPI
    {
        protected override void Run(GetAiPVPDefenseSettingParameter param, AsyncResult<GetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult, NetError> async)
        {
            CloudScript(async, "getAiPVPDefenseSetting", null, SetAiPVPDefenseSettingAPI.Read);
        }
    }
}
