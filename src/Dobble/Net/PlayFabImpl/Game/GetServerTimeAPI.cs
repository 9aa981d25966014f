using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetServerTimeAPI : PlayFabAPI<GetServerTimeParameter, GetServerTimeResult>, IGetServerTimeAPI
    {
        protected override void Run(GetServerTimeParameter param, AsyncResult<GetServerTimeParameter, GetServerTimeResult, NetError> async)
        {
            CloudScript(async, "getServerTime", null, (data, result) => result.serverTime = (long)data["serverTime"]);
        }
    }
}
