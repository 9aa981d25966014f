// What the friend screen's and the account choice's prefabs hold besides their root components, as the prefab files
// would: the friend screen's three tabs (friends, search, messages) with their buttons and panels, the search and
// message panels hidden at first; the steps of the Facebook invitation's progress bar below the friend list (0 to 5
// invited friends); the invitation reward dialog's icons and three reward slots (icon, count); the three texts (name,
// gems, gold) of each side of the local-versus-cloud choice.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class FriendParts
{
    public static void Build()
    {
        UISceneFriends scene = Resources.Load<GameObject>("UISceneFriends").GetComponent<UISceneFriends>();
        UIControlFriendTab tabs = (UIControlFriendTab)Get(scene, "_friendTab");
        if (tabs.friendTabEntrys.Count == 0)
        {
            string[] panels = { "_panelFriendList", "_panelFriendSearch", "_panelFriendMessage" };
            for (int i = 0; i < panels.Length; i++)
            {
                FriendTabEntry entry = new FriendTabEntry();
                entry.tabType = (FriendTabEntry.ETab)i;
                GameObject panel = ((Component)Get(scene, panels[i])).gameObject;
                panel.SetActive(i == 0);
                GameObject button = new GameObject("Tab " + entry.tabType);
                button.transform.SetParent(tabs.transform, false);
                Set(entry, "panel", panel);
                Set(entry, "tabBtn", button.AddComponent<Button>());
                tabs.friendTabEntrys.Add(entry);
            }
        }

        UIComponentInviteReward invite = ((Component)Get(scene, "_panelFriendList")).GetComponentInChildren<UIComponentInviteReward>(true);
        List<RectTransform> steps = (List<RectTransform>)Get(invite, "_rtfProgressSizes");
        while (steps.Count < 6)
        {
            steps.Add((RectTransform)New("Progress " + steps.Count, invite.transform).transform);
        }

        UIDialogFacebookInvitationReward reward = Resources.Load<GameObject>("UIDialogFacebookInvitationReward").GetComponent<UIDialogFacebookInvitationReward>();
        if (Get(reward, "_itemIcons") == null)
        {
            Set(reward, "_itemIcons", ScriptableObject.CreateInstance<SpriteSet>());
        }
        List<UIDialogFacebookInvitationReward.UIItem> items = (List<UIDialogFacebookInvitationReward.UIItem>)Get(reward, "_uiItems");
        while (items.Count < 3)
        {
            UIDialogFacebookInvitationReward.UIItem item = new UIDialogFacebookInvitationReward.UIItem();
            item.item = New("Reward " + items.Count, reward.transform);
            item.icon = item.item.AddComponent<Image>();
            item.count = New("Count", item.item.transform).AddComponent<Text>();
            items.Add(item);
        }

        LoginSelectBox choice = Resources.Load<GameObject>("Prefabs/LoginSelectBox").GetComponent<LoginSelectBox>();
        foreach (GameObject side in new[] { choice.BtnLocal, choice.BtnAir })
        {
            ShowSimplifiedLinkProfileInfo info = side.GetComponent<ShowSimplifiedLinkProfileInfo>();
            if (info.simplifiedProfileInfo.Length == 0)
            {
                info.simplifiedProfileInfo = new Text[3];
                for (int i = 0; i < 3; i++)
                {
                    GameObject text = new GameObject(new[] { "Name", "Gems", "Gold" }[i]);
                    text.transform.SetParent(side.transform, false);
                    info.simplifiedProfileInfo[i] = text.AddComponent<Text>();
                }
            }
        }
    }
}
