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
    // The older leaderboards (UIDialogDuelRanking, UIDialogPWWRanking): the last page of the duel point ladder read,
    // and the MMR ladder. The server keeps no bronze, silver or friend ladder, so those stay empty.
    public List<UserLadderInfo> goldLadderInfo = new List<UserLadderInfo>();
    public List<UserLadderInfo> silverLadderInfo = new List<UserLadderInfo>();
    public List<UserLadderInfo> bronzeLadderInfo = new List<UserLadderInfo>();
    public List<UserLadderInfo> FriendLadderInfos = new List<UserLadderInfo>();
    public List<UserMMRRankInfo> mmrRankInfo = new List<UserMMRRankInfo>();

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
        goldLadderInfo = top.hasError ? new List<UserLadderInfo>() : top.result.infos;
        if (onFinishGetGoldRankPlayers != null)
        {
            onFinishGetGoldRankPlayers(goldLadderInfo);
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

    // Reads the duel point ladder's page from startRank into goldLadderInfo.
    public IEnumerator InitGoldRankListInfo(int startRank, int count)
    {
        dataState = EDataState.LOADING;
        GetDuelPointLadderParameter param = new GetDuelPointLadderParameter();
        param.startRank = startRank;
        param.count = count;
        var result = NetworkManager.instance.SendMessage<IGetDuelPointLadderAPI, GetDuelPointLadderParameter, GetDuelPointLadderResult>(param);
        yield return result;
        goldLadderInfo = result.hasError ? new List<UserLadderInfo>() : result.result.infos;
        dataState = EDataState.READY_TO_SHOW;
    }

    // Reads the top of the MMR ladder into mmrRankInfo.
    public IEnumerator InitPWWRankingData()
    {
        dataState = EDataState.LOADING;
        GetMMRLadderParameter param = new GetMMRLadderParameter();
        param.count = INITNUM;
        var result = NetworkManager.instance.SendMessage<IGetMMRLadderAPI, GetMMRLadderParameter, GetMMRLadderResult>(param);
        yield return result;
        mmrRankInfo = result.hasError ? new List<UserMMRRankInfo>() : result.result.infos;
        dataState = EDataState.READY_TO_SHOW;
    }
}
