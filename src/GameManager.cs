using System.Collections.Generic;
using UnityEngine;

// MainScenes' start: loads the configs, sets up the screens and opens the main menu; shows the sale prompts at login.
public class GameManager : MonoSingleton<GameManager>
{
    // The store activity whose sale prompt is showing, -1 when none is.
    public int promptIndex = -1;
    // The battle's objects, shown while a battle runs.
    public GameObject battleSession;
    // Where dialogs made outside the UIManager's forms go.
    public GameObject dialogContainer;

    // The older duels' result menu (PVPManager).
    public UIDuelGameResultMenu uiDialogDuelGameResultVC
    {
        get { return UIDuelGameResultMenu.instance; }
    }

    void Awake()
    {
        GameConfig.LoadXml();
        MonoSingleton<UIManager>.instance.Initialize();
        AudioManager.Instance.LoadXml();
        PVEDataManager.instance.LoadXml();
        PVPDataManager.instance.LoadXml();
        DailyMissonController.instance.Init();
        GoldRushEventDataManager.instance.LoadXML();
        EventDataManager.instance.LoadXML();
        BoxRewardPoolConfig.LoadXML();
    }

    void Start()
    {
        MonoSingleton<UIManager>.instance.Open("UISceneMainMenu", null);
    }

    // Forgets the session's state before going back to the login.
    public void Reset()
    {
        promptIndex = -1;
    }

    // Shows the next sale prompt of the player's store activities shown at login; the prompt's close shows the one after.
    public void GenerateShopPromptDialog()
    {
        List<string> activities = UserProfile.current.gameInfo.listStoreActivities;
        for (int index = promptIndex + 1; index < activities.Count; index++)
        {
            ShopActivityItem activityItem;
            if (ShopDataManager.instance.ShopActivityDic.TryGetValue(activities[index], out activityItem) && activityItem.isShowAtLogin && ShowPrompt(activityItem))
            {
                promptIndex = index;
                return;
            }
        }
        promptIndex = -1;
    }

    private bool ShowPrompt(ShopActivityItem activityItem)
    {
        UIDialogShopPrompt prompt;
        switch (activityItem.activityItemType)
        {
            case ShopActivityItem.EActivityItemType.PACK:
                ShopPackData packData;
                if (!ShopDataManager.instance.PackDisplayList.Exists(o => o.id == activityItem.id) || !ShopDataManager.instance.PackXmlDic.TryGetValue(activityItem.id, out packData))
                {
                    return false;
                }
                prompt = (UIDialogShopPrompt)MonoSingleton<UIManager>.instance.Open("UIDialogShopPrompt", null);
                prompt.ShowPrompt(ShopActivityItem.EActivityItemType.PACK, null, null);
                prompt._specialPanel.InitSpecialPanel(packData, activityItem);
                return true;
            case ShopActivityItem.EActivityItemType.GEM_ADD_NUM:
            case ShopActivityItem.EActivityItemType.GEM_REDUCE_PRI:
                return ShowPrompt(activityItem.activityItemType, ShopDataManager.instance._currentGemActivityItem, ShopDataManager.instance.GemDisplayList);
            case ShopActivityItem.EActivityItemType.GOLD:
                return ShowPrompt(activityItem.activityItemType, ShopDataManager.instance._currentGoldActivityItem, ShopDataManager.instance.GoldDisplayList);
            default:
                return false;
        }
    }

    private bool ShowPrompt(ShopActivityItem.EActivityItemType type, ShopActivityItem titleItem, List<ShopItem> displayList)
    {
        if (displayList.Count == 0)
        {
            return false;
        }
        UIDialogShopPrompt prompt = (UIDialogShopPrompt)MonoSingleton<UIManager>.instance.Open("UIDialogShopPrompt", null);
        prompt.ShowPrompt(type, LocalizationManager.Get(titleItem.titleLOC), displayList);
        return true;
    }
}
