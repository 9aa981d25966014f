using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetDuelPointLadderAPI : PlayFabAPI<GetDuelPointLadderParameter, GetDuelPointLadderResult>, IGetDuelPointLadderAPI
    {
        protected override void Run(GetDuelPointLadderParameter param, AsyncResult<GetDuelPointLadderParameter, GetDuelPointLadderResult, NetError> async)
        {
            CloudScript(async, "getDuelPointLadder", Args("startRank", param.startRank.ToString(), "count", param.count.ToString()), (data, result) =>
            {
                for (int i = 0; i < data["infos"].Count; i++)
                {
                    result.infos.Add(GetCharacterRankAPI.Entry(data["infos"][i]));
                }
            });
        }
    }
}
