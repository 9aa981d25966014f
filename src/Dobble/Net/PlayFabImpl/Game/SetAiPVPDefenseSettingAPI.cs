using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SetAiPVPDefenseSettingAPI : PlayFabAPI<SetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult>, ISetAiPVPDefenseSettingAPI
    {
        protected override void Run(SetAiPVPDefenseSettingParameter param, AsyncResult<SetAiPVPDefenseSettingParameter, AiPVPDefenseSettingResult, NetError> async)
        {
            CloudScript(async, "setAiPVPDefenseSetting", ParameterHelper.ToParamData(param), Read);
        }

        // The defense loadout: {dobbles: [ids], powers: [ids]}.
        public static void Read(JsonData data, AiPVPDefenseSettingResult result)
        {
            for (int i = 0; i < data["dobbles"].Count; i++)
            {
                result.dobbleIds.Add((string)data["dobbles"][i]);
            }
            for (int i = 0; i < data["powers"].Count; i++)
            {
                result.powerIds.Add((string)data["powers"][i]);
            }
        }
    }
}
