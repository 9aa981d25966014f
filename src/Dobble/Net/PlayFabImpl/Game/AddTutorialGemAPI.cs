using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class AddTutorialGemAPI : PlayFabAPI<AddTutorialGemParameter, AddTutorialGemResult>, IAddTutorialGemAPI
    {
        protected override void Run(AddTutorialGemParameter param, AsyncResult<AddTutorialGemParameter, AddTutorialGemResult, NetError> async)
        {
            CloudScript(async, "addTutorialGem", Args("gem", param.gem.ToString()), (data, result) => result.nowCurrentPlayerHC = (int)data["nowCurrentPlayerHC"]);
        }
    }
}
