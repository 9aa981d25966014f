using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AiPVPStartBattleAPI : PlayFabAPI<AiPVPStartBattleParameter, AiPVPStartBattleResult>, IAiPVPStartBattleAPI
    {
        protected override void Run(AiPVPStartBattleParameter param, AsyncResult<AiPVPStartBattleParameter, AiPVPStartBattleResult, NetError> async)
        {
            CloudScript(async, "aiPVPStartBattle", null, null);
        }
    }
}
