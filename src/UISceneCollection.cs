/*
 * Runs the collection screen, which shows either the dobble panel or the power panel as PanelType
 * selects. Awake attaches a footer prefab, and Start, which Unity calls later, wires the footer
 * and panel events only when that footer exists. Open and Resume both open the player info bar and
 * set the analytics screen type; Resume also regenerates the visible panel's cards. DispalyPanel
 * switches panels after PanelType changes. FlyRewardGem animates gems toward the player info gem
 * icon and logs the gain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class UISceneCollection : UIBase
{
    private const string footerPrefabs = "Prefabs/UIFixedFooter";
    /// <summary>
    /// Duration passed to UIFlyingItem.Flying.
    /// </summary>
    private const float flyingTime = 1.5f;

    public enum EDobbleSettingType
    {
        Attacker,
        Defense,
        Profile,
    }

    public enum EPanel
    {
        DOBBLE,
        POWER,
    }

    /// <summary>
    /// Start, Resume and DispalyPanel use both panels without null checks, so they must be assigned
    /// before the screen runs.
    /// </summary>
    public UIPanelDobbleCollection _panelDobble = null;
    public UIPanelPowerCollection _panelPower = null;

    [SerializeField]
    private GameObject _flyingItem = null;


    /// <summary>
    /// Read by Open, Resume, DispalyPanel and OnClickGetMore to choose the panel, the analytics
    /// screen and the shop log label.
    /// </summary>
    public EPanel PanelType = EPanel.DOBBLE;

    // 排除触发动画中按钮可以被点击的问题
    // 有第二个场景会被动触发该场景的点击事件，请注意
    public bool _isAvailableForClick = true;
    public bool isFromMainmenu = false;


    [HideInInspector]
    public UIControlFooter _footer = null;

    /// <summary>
    /// Where the flying gem starts; callers set it before FlyRewardGem.
    /// </summary>
    public Vector3 gemStartPos;
    /// <summary>
    /// Only the most recent gem is kept, and DispalyPanel destroys it when panels switch.
    /// </summary>
    private GameObject goFlyingGem;

    void Awake()
    {
        GameObject prefab = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(footerPrefabs);

        GameObject footer = GameObject.Instantiate<GameObject>(prefab);

        // Passing false keeps the footer's local layout relative to this screen instead of its
        // world position.
        footer.GetComponent<RectTransform>().SetParent(gameObject.transform, false);

        _footer = footer.GetComponent<UIControlFooter>();

     }


    void Start()
    {
        if (_footer != null)
        {
            // Each panel's event opens the other kind: OnClickGetMoreDobble clicks the footer's
            // first power item, and OnClickGetMorePower clicks the character item.
            _panelDobble.OnDClickViewPower += OnClickGetMoreDobble;
            _panelPower.OnDClickViewDobble += OnClickGetMorePower;

            _footer.OnClickReturn += OnClickBack;
        }
    }

    #region 子类重写函数
    protected override void OnEnable()
    {
        base.OnEnable();

    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        // Escape behaves exactly like the back button.
        OnClickBack();
    }

    #endregion

    #region UIBase interface

    public override void Open(object userData)
    {
        base.Open(userData);

        // 打开player信息界面
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo", null);

        if (PanelType == EPanel.DOBBLE)
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_DOBBLE;
        }
        else
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_POWER;
        }

        if (_footer != null)
        {
            // The static flag is set before the footer's Init calls run.
            UIControlFooter.isDobbleDisplayNow = true;
            _footer.Init(null);
            _footer.InitDobbleAndPower();
        }
    }

    public override void Close()
    {
        base.Close();
    }

    public override void OnDepthChanged()
    {
        base.OnDepthChanged();

        // 弹出windowpageData等界面的时候判断
        if (MonoSingleton<UIManager>.instance.curGroup != EGroup.COLLECTION)
        {
            this.Hide();
        }
        else
        {
            this.Show();
        }
    }

    public override void Resume()
    {
        // Calls base.Show instead of base.Open. Unlike Open, this method uses _footer without a
        // null check.
        base.Show();
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo", null);

        if (PanelType == EPanel.DOBBLE)
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_DOBBLE;
        }
        else
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_POWER;

        }

        // 在aiplaytest中会退出当前卡片生成过程
        if (PanelType == EPanel.DOBBLE)
        {
            // Cards are always rebuilt with the Attacker setting, whichever panel is shown.
            _panelDobble.GenerateDobbleCards(EDobbleSettingType.Attacker);
            _panelDobble.InitAvailableLevelUpCount();
        }
        else
        {
            _panelPower.GeneratePowerCards(EDobbleSettingType.Attacker);
            _panelPower.InitAvailableLevelUpCount();
        }

        _footer.InitLevelUpAvailableCount();


    }

    #endregion

    /// <summary>
    /// Callers change PanelType first and then call this to apply it.
    /// </summary>
    public void DispalyPanel()
    {
        if (PanelType == EPanel.DOBBLE)
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_DOBBLE;

            this._panelDobble.gameObject.SetActive(true);
            this._panelPower.gameObject.SetActive(false);
            if (_footer != null)
            {
                _footer.SetBtnText(LocalizationManager.Get("LOC_COLLECTION_GETMOREDOBBLE"));
            }
        }
        else
        {
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_POWER;

            this._panelDobble.gameObject.SetActive(false);
            this._panelPower.gameObject.SetActive(true);
            if (_footer != null)
            {
                _footer.SetBtnText(LocalizationManager.Get("LOC_COLLECTION_GETMOREPOWER"));
            }
        }

        if (goFlyingGem != null)
        {
            Destroy(goFlyingGem);
        }
    }

    public void FlyRewardGem(int gemNum)
    {
        // 获得右上角的钻石位置
        Vector3 vecEndPos = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").GemGO.GetComponent<RectTransform>().position;

        //飞到右上角
        goFlyingGem = Instantiate(_flyingItem);
        // Without the false argument, the gem keeps its world position when re-parented.
        goFlyingGem.transform.SetParent(gameObject.transform);
        var uIFlyingItem = goFlyingGem.GetComponent<UIFlyingItem>();
        if(uIFlyingItem != null)
        {
            uIFlyingItem.Flying(gemStartPos, vecEndPos, gemNum, flyingTime);
        }


        // AnalyticsLogger
        string id = string.Format("Levelup_to_gem_{0}_{1}{2}{3}{4}", UserProfile.current.account.id, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
            "player",
            true,
            AnalyticsLogger.EContext.LEVEL_UP,
            AnalyticsLogger.EItemFrom.REWARD,
            AnalyticsLogger.EItemTo.GAME,
            null,
            null,
            "gems",
            false,
            "hardcurrency",
            "hardcurrency",
            (float)gemNum, // gem数量
            id,
            string.Empty
            );

    }

    void OnClickGetMoreDobble()
    {
        _footer._choosePowerItem[0].OnClick();
    }

    void OnClickGetMorePower()
    {
        _footer._chooseCharacterItem.OnClick();
    }

    void OnClickGetMore()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // The cast assumes UIManager returns the shop screen for this name.
        var shop = (UISceneShop)MonoSingleton<UIManager>.instance.Open("UISceneShop", null);

        MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(
            MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"),
            PanelType == EPanel.DOBBLE ? "get_more_dobbles" : "get_more_powers",
            "not_available"
            );
        shop.ScrollToCardArea();
    }

    //UIEvent
    void OnClickBack()
    {
        // After closing, if the PVE lose dialog is open underneath, the battle result menu is made
        // active again.
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);

        // LOG
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BACK);

        // 返回后进入UIDialogPVELoseNew界面的处理
        if (MonoSingleton<UIManager>.instance.IsOpen("UIDialogPVELoseNew") == true)
        {
        	 UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(true);
        }
    }

}
