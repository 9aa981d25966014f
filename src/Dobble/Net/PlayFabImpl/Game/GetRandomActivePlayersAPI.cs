using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetRandomActivePlayersAPI : PlayFabAPI<GetRandomActivePlayersParameter, GetRandomActivePlayersResult>, IGetRandomActivePlayersAPI
    {
        protected override void Run(GetRandomActivePlayersParameter param, AsyncResult<GetRandomActivePlayersParameter, GetRandomActivePlayersResult, NetError> async)
        {
            CloudScript(async, "getRandomActivePlayers", ParameterHelper.ToParamData(param), (data, result) => result.players = Players(data["players"]));
        }
    }
}
