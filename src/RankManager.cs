using System.Collections;
using System.Collections.Generic;
using Dobble.Net;

// The duel point leaderboard: the top players and the ones around the player.
public class RankManager : MonoSingleton<RankManager>
{
    public const int INITNUM = 50;
    public const int ARROUND_USER_NUM = 10;

    public EDataState dataState = EDataState.READY_TO_SHOW;
    public UserLadderInfo arenaUserLadderInfo = new UserLadderInfo();
    public UserLadderInfo dailySoloUserLadderInfo = new UserLadderInfo();

    public event Callback<List<UserLadderInfo>> onFinishGetGoldRankPlayers;
    public event Callback<UserLadderInfo, List<UserLadderInfo>> onFinishGetArroundUserPlayers;

    public IEnumerator InitData()
    {
        dataState = EDataState.LOADING;

        GetDuelPointLadderParameter topParam = new GetDuelPointLadderParameter();
        topParam.startRank = 1;
        topParam.count = INITNUM;
        var top = NetworkManager.instance.SendMessage<IGetDuelPointLadderAPI, GetDuelPointLadderParameter, GetDuelPointLadderResult>(topParam);
        yield return top;
        if (onFinishGetGoldRankPlayers != null)
        {
            onFinishGetGoldRankPlayers(top.hasError ? new List<UserLadderInfo>() : top.result.infos);
        }

        var own = NetworkManager.instance.SendMessage<IGetCharacterRankAPI, GetCharacterRankParameter, GetCharacterRankResult>(new GetCharacterRankParameter());
        yield return own;
        UserLadderInfo ownInfo = own.hasError ? null : own.result.info;
        List<UserLadderInfo> around = new List<UserLadderInfo>();
        if (ownInfo != null)
        {
            arenaUserLadderInfo = ownInfo;
            GetDuelPointLadderParameter aroundParam = new GetDuelPointLadderParameter();
            aroundParam.startRank = System.Math.Max(1, ownInfo.rank - ARROUND_USER_NUM / 2);
            aroundParam.count = ARROUND_USER_NUM + 1;
            var result = NetworkManager.instance.SendMessage<IGetDuelPointLadderAPI, GetDuelPointLadderParameter, GetDuelPointLadderResult>(aroundParam);
            yield return result;
            if (!result.hasError)
            {
                around = result.result.infos;
            }
        }
        if (onFinishGetArroundUserPlayers != null)
        {
            onFinishGetArroundUserPlayers(ownInfo, around);
        }

        dataState = EDataState.READY_TO_SHOW;
    }
}
