using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetCharacterRankAPI : PlayFabAPI<GetCharacterRankParameter, GetCharacterRankResult>, IGetCharacterRankAPI
    {
        protected override void Run(GetCharacterRankParameter param, AsyncResult<GetCharacterRankParameter, GetCharacterRankResult, NetError> async)
        {
            CloudScript(async, "getCharacterRank", null, (data, result) => result.info = Entry(data["info"]));
        }

        // A ladder entry {PlayFabId, StatValue, Position} with its rank counted from 1.
        public static UserLadderInfo Entry(JsonData data)
        {
            UserEventRankInfo rank = DataModelHelper.ToUserEventRankInfo(null, data);
            UserLadderInfo info = new UserLadderInfo();
            info.userId = rank.userId;
            info.rank = rank.rank;
            info.duelPoint = rank.score;
            return info;
        }
    }
}
