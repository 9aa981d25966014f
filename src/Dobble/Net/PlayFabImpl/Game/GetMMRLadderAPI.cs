using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetMMRLadderAPI : PlayFabAPI<GetMMRLadderParameter, GetMMRLadderResult>, IGetMMRLadderAPI
    {
        protected override void Run(GetMMRLadderParameter param, AsyncResult<GetMMRLadderParameter, GetMMRLadderResult, NetError> async)
        {
            CloudScript(async, "getMMRLadder", Args("startRank", param.startRank.ToString(), "count", param.count.ToString()), (data, result) =>
            {
                for (int i = 0; i < data["infos"].Count; i++)
                {
                    UserEventRankInfo rank = DataModelHelper.ToUserEventRankInfo(null, data["infos"][i]);
                    UserMMRRankInfo info = new UserMMRRankInfo();
                    info.rank = rank.rank;
                    info.nickName = rank.nickName;
                    info.mmr = rank.score;
                    result.infos.Add(info);
                }
            });
        }
    }
}
