using System.Collections;
using System.Collections.Generic;
using Dobble.Net;
using UnityEngine;

// Players' names, icons and duel points as the server describes them, for the screens that list other players.
public class UserPortraitManager : MonoSingleton<UserPortraitManager>
{
    public Sprite defaultPortrait;

    public void GetSimplifiedPlayerInfo(Callback<SimplifiedPlayerInfo> onFinish, string playerId, Callback onError = null)
    {
        GetSimlifiedPlayerInfoByGroup(infos =>
        {
            if (infos.Count > 0)
            {
                onFinish(infos[0]);
            }
            else if (onError != null)
            {
                onError();
            }
        }, new List<string> { playerId }, onError);
    }

    public void GetSimlifiedPlayerInfoByGroup(Callback<List<SimplifiedPlayerInfo>> onFinish, List<string> playerIds, Callback onError = null)
    {
        StartCoroutine(RunGetPlayers(onFinish, playerIds, onError));
    }

    IEnumerator RunGetPlayers(Callback<List<SimplifiedPlayerInfo>> onFinish, List<string> playerIds, Callback onError)
    {
        GetSimplifiedPlayerInfoParameter param = new GetSimplifiedPlayerInfoParameter();
        param.playerIds = playerIds;
        var async = NetworkManager.instance.SendMessage<IGetSimplifiedPlayerInfo, GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult>(param);
        yield return async;
        if (!async.hasError)
        {
            onFinish(async.result.players);
        }
        else if (onError != null)
        {
            onError();
        }
    }
}
