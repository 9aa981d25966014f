using UnityEngine;

// The friend screen (form "UISceneFriend"): the friend list, the search for players to add and the messages
// (friend requests), one tab each.
public class UISceneFriends : UIBase
{
    [SerializeField]
    private UIControlFriendTab _friendTab;
    [SerializeField]
    private UIPanelFriendList _panelFriendList;
    [SerializeField]
    private UIPanelFriendSearch _panelFriendSearch;
    [SerializeField]
    private UIPanelFriendMessage _panelFriendMessage;

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.FRIEND;
        _friendTab.onTabChanged = OnTabChanged;
        _friendTab.ChangeToTab(FriendTabEntry.ETab.FRIENDS);
        _panelFriendList.Init();
        _panelFriendMessage.Init();
    }

    public override void Close()
    {
        _panelFriendList.Clear();
        base.Close();
    }

    private void OnTabChanged(FriendTabEntry.ETab tab)
    {
        if (tab == FriendTabEntry.ETab.SEARCH)
        {
            _panelFriendSearch.Init();
        }
    }
}
