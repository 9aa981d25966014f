using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SkipTutorialAPI : PlayFabAPI<SkipTutorialParameter, SkipTutorialResult>, ISkipTutorialAPI
    {
        protected override void Run(SkipTutorialParameter param, AsyncResult<SkipTutorialParameter, SkipTutorialResult, NetError> async)
        {
            CloudScript(async, "skipTutorial", null, (data, result) =>
            {
                result.mailUniqueKey = (string)data["mailUniqueKey"];
                result.nickName = (string)data["nickName"];
                result.nowCurrentPlayerHC = (int)data["nowCurrentPlayerHC"];
                result.nowCurrentPlayerExp = (int)data["nowCurrentPlayerExp"];
                result.nowCurrentPlayerStar = (int)data["nowCurrentPlayerStar"];
            });
        }
    }
}
