using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetLastBattleDobbleInfo : PlayFabAPI<GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult>, IGetLastBattleDobbleInfo
    {
        protected override void Run(GetLastBattleDobbleInfoParameter param, AsyncResult<GetLastBattleDobbleInfoParameter, GetLastBattleDobbleInfoResult, NetError> async)
        {
            CloudScript(async, "getLastBattleDobbleInfo", ParameterHelper.ToParamData(param), (data, result) =>
            {
                result.dobbles = Levels(data["dobbles"]);
                result.powers = Levels(data["powers"]);
            });
        }

        static List<Tuple<string, int>> Levels(JsonData list)
        {
            List<Tuple<string, int>> levels = new List<Tuple<string, int>>();
            for (int i = 0; i < list.Count; i++)
            {
                levels.Add(new Tuple<string, int>((string)list[i]["id"], (int)list[i]["level"]));
            }
            return levels;
        }
    }
}
