using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Dobble.Net;

// The friend screen's search tab: players the server recommends and a player found by name, each to add as a friend.
public class UIPanelFriendSearch : MonoBehaviour
{
    private const string FRIEND_CELL = "UIControlFriendCell";

    [SerializeField]
    private RectTransform _rtfPlayerContent;
    [SerializeField]
    private InputField _inputFieldName;
    [SerializeField]
    private Button _btnSearch;
    [SerializeField]
    private Button _btnRefresh;

    private List<UIControlFriendCell> _playerCells = new List<UIControlFriendCell>();

    void Awake()
    {
        _btnSearch.onClick.AddListener(OnClickSearch);
        _btnRefresh.onClick.AddListener(Init);
    }

    void OnDestroy()
    {
        if (FriendManager.HasCreatedInstance)
        {
            MonoSingleton<FriendManager>.instance.onFinishRecommendFriends -= OnFinishRecommendFriends;
            MonoSingleton<FriendManager>.instance.onFinishSearch -= OnFinishSearch;
        }
    }

    // Shows the players the server recommends.
    public void Init()
    {
        MonoSingleton<FriendManager>.instance.onFinishRecommendFriends += OnFinishRecommendFriends;
        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunRefreshRecommendFriend());
    }

    void OnClickSearch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (string.IsNullOrEmpty(_inputFieldName.text))
        {
            return;
        }
        MonoSingleton<FriendManager>.instance.onFinishSearch += OnFinishSearch;
        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunSearchFriend(_inputFieldName.text));
    }

    void OnFinishRecommendFriends(List<SimplifiedPlayerInfo> players)
    {
        MonoSingleton<FriendManager>.instance.onFinishRecommendFriends -= OnFinishRecommendFriends;
        ShowPlayers(players);
    }

    void OnFinishSearch(bool found, AccountInfo info)
    {
        MonoSingleton<FriendManager>.instance.onFinishSearch -= OnFinishSearch;
        if (!found)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_SEARCH_NOTFOUND"), 1.0f);
            return;
        }
        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(player => ShowPlayers(new List<SimplifiedPlayerInfo> { player }), info.userId);
    }

    void ShowPlayers(List<SimplifiedPlayerInfo> players)
    {
        foreach (UIControlFriendCell cell in _playerCells)
        {
            Destroy(cell.gameObject);
        }
        _playerCells.Clear();
        foreach (SimplifiedPlayerInfo info in players)
        {
            Friend friend = new Friend();
            friend.internalId = info.id;
            friend.name = info.nickName;
            friend.icon = info.iconId;
            friend.duelPoint = info.duelPoint;
            friend.level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
            GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true);
            GameObject cellObj = Instantiate(go);
            cellObj.transform.SetParent(_rtfPlayerContent);
            cellObj.transform.localScale = Vector3.one;
            UIControlFriendCell cell = cellObj.GetComponent<UIControlFriendCell>();
            cell.Init(friend, UIControlFriendCell.ECellLayoutType.AddFriend);
            _playerCells.Add(cell);
        }
    }
}
