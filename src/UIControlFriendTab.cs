/*
 * Switches between friend-screen tabs: each FriendTabEntry pairs a tab button with the panel it
 * shows. Start wires every button to SelectTab, which hides the previously selected panel, shows
 * the new one and reports its ETab through onTabChanged. ChangeToTab selects a tab by type from
 * code.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class FriendTabEntry
{
    public enum ETab
    {
        FRIENDS,
        SEARCH,
        MESSAGE
    }

    [SerializeField]
    GameObject panel;

    [SerializeField]
    Button tabBtn;

    public ETab tabType;

    public GameObject Panel { get { return panel; } }
    public Button TabBtn { get { return tabBtn; } }
}

public class UIControlFriendTab : MonoBehaviour
{
    [SerializeField]
    public List<FriendTabEntry> friendTabEntrys;

    public Callback<FriendTabEntry.ETab> onTabChanged;

    /// <summary>
    /// Null until the first selection, so no panel is hidden on that first call.
    /// </summary>
    FriendTabEntry preTabEntry = null;

    void Start()
    {
        foreach (FriendTabEntry entry in friendTabEntrys)
        {
            AddButtonListener(entry);
        }
    }

    private void AddButtonListener(FriendTabEntry entry)
    {
        entry.TabBtn.onClick.AddListener(() => { SelectTab(entry); });
    }

    void SelectTab(FriendTabEntry selectedEntry)
    {
        if (preTabEntry != null)
        {
            preTabEntry.Panel.SetActive(false);
        }

        preTabEntry = selectedEntry;
        selectedEntry.Panel.SetActive(true);

        if (onTabChanged != null)
        {
            onTabChanged(selectedEntry.tabType);
        }
    }

    public void ChangeToTab(FriendTabEntry.ETab entryTab)
    {
        // Every entry with a matching type is selected in list order, so with duplicates the last
        // one stays visible. If no entry matches, nothing changes.
        foreach(var entry in friendTabEntrys)
        {
            if(entry.tabType == entryTab)
            {
                SelectTab(entry);
            }
        }
    }
}
