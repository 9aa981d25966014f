using UnityEngine;
using System.Collections.Generic;
using Dobble.Net;

// The friend screen's message tab: the players asking to be friends, each with agree and refuse.
public class UIPanelFriendMessage : MonoBehaviour
{
    private const string FRIEND_CELL = "UIControlFriendCell";

    public static bool IsInitEnd;

    [SerializeField]
    private RectTransform _rtfRequestContent;

    private List<UIControlFriendCell> _requestCells = new List<UIControlFriendCell>();

    void OnDestroy()
    {
        if (FriendManager.HasCreatedInstance)
        {
            MonoSingleton<FriendManager>.instance.onFinishGetRequest -= OnFinishGetRequest;
            MonoSingleton<FriendManager>.instance.onFinishAgree -= OnFinishAnswer;
            MonoSingleton<FriendManager>.instance.onFinishRefuse -= OnFinishAnswer;
        }
    }

    public void Init()
    {
        IsInitEnd = false;
        MonoSingleton<FriendManager>.instance.onFinishGetRequest += OnFinishGetRequest;
        MonoSingleton<FriendManager>.instance.onFinishAgree += OnFinishAnswer;
        MonoSingleton<FriendManager>.instance.onFinishRefuse += OnFinishAnswer;
        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetRequestMail());
    }

    void OnFinishGetRequest(List<string> ids)
    {
        MonoSingleton<FriendManager>.instance.onFinishGetRequest -= OnFinishGetRequest;
        if (ids.Count == 0)
        {
            EndInit();
            return;
        }
        MonoSingleton<UserPortraitManager>.instance.GetSimlifiedPlayerInfoByGroup(infos =>
        {
            foreach (SimplifiedPlayerInfo info in infos)
            {
                Friend friend = new Friend();
                friend.internalId = info.id;
                friend.name = info.nickName;
                friend.icon = info.iconId;
                friend.duelPoint = info.duelPoint;
                friend.level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
                friend.EfriendSouce = EFriendSource.PlayFab;
                CreateRequestCell(friend);
            }
            EndInit();
        }, ids);
    }

    void EndInit()
    {
        IsInitEnd = true;
        UIHintController.instance.SetHint(UIHintController.EFriendHint.AddFriendRequest, _requestCells.Count > 0);
        if (UIPanelFriendList.IsInitEnd)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }
    }

    void CreateRequestCell(Friend friend)
    {
        GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true);
        GameObject cellObj = Instantiate(go);
        cellObj.transform.SetParent(_rtfRequestContent);
        cellObj.transform.localScale = Vector3.one;
        UIControlFriendCell cell = cellObj.GetComponent<UIControlFriendCell>();
        cell.Init(friend, UIControlFriendCell.ECellLayoutType.Notify);
        _requestCells.Add(cell);
    }

    // An agreed or refused request leaves the list.
    void OnFinishAnswer(ErrorCode errorCode, string playfabID)
    {
        UIControlFriendCell cell = _requestCells.Find(c => c.friendInfo.internalId == playfabID);
        if (errorCode != ErrorCode.None || cell == null)
        {
            return;
        }
        _requestCells.Remove(cell);
        Destroy(cell.gameObject);
        UIHintController.instance.SetHint(UIHintController.EFriendHint.AddFriendRequest, _requestCells.Count > 0);
    }
}
