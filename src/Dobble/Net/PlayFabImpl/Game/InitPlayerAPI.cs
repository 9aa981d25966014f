using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class InitPlayerAPI : PlayFabAPI<InitPlayerParameter, InitPlayerResult>, IInitPlayerAPI
    {
        protected override void Run(InitPlayerParameter param, AsyncResult<InitPlayerParameter, InitPlayerResult, NetError> async)
        {
            CloudScript(async, "initPlayer", ParameterHelper.ToParamData(param), null);
        }
    }
}
