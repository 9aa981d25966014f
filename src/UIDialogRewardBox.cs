/*
 * Fills a reward-box dialog from an item. The box's template supplies the icon and title, then the
 * box matched to the player's current arena by duel points supplies the gold range and card count.
 * Init returns early, leaving those texts unchanged, when any lookup in that arena chain fails.
 * Closing plays a back sound and closes this dialog through UIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogRewardBox : UIBase
{
    #region Member Variables
    [SerializeField]
    private Image _imgBox;
    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private Text _txtTileName;

    [SerializeField]
    private RectTransform _rtfGold;
    [SerializeField]
    private Text _txtGoldNum;
    [SerializeField]
    private RectTransform _rtfCard;
    [SerializeField]
    private Text _txtCardNum;
    #endregion

    #region LIFE CYCLE

    // Use this for initialization
    void Start()
    {
		// Start runs once per instance, so this sound plays only the first time the dialog is
		// shown.
		AudioManager.Instance.PlaySFX("SFX_Button" );
        _btnClose.onClick.AddListener(OnClickClose);
    }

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
        OnClickClose();
    }
    #endregion

    #region UI

    public void Init(ItemInfo boxData)
    {
        RewardBoxTemplateInfo rewardInfo = null;
        // The icon and title come from the template found through GetBoxID for the item.
        rewardInfo = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(boxData.id)];

        string iconName = rewardInfo.icon;

        _imgBox.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[iconName];
        _txtTileName.text = LocalizationManager.Get(boxData.name);

        //根据用户数据匹配Box
        int duelArena = -1;
        // Duel points map to an arena, which selects one ShopBoxDetail from the item's per-arena
        // table.
        duelArena = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
        Dictionary<int, ShopBoxDetail> temp = null;
        if (!MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(boxData.id,out temp))
        {
            return;
        }

        ShopBoxDetail shopBox = null;
        if (!temp.TryGetValue(duelArena, out shopBox))
        {
            return;
        }

        RewardBoxTemplateInfo info;
        if (!GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(shopBox.boxId,out info))
        {
            return;
        }

        // Equal bounds show one number; otherwise "min-max" is shown with n0 grouping. For
        // example, 1500 and 3000 become "1,500-3,000" in a culture that groups with commas.
        if (info.minGold == info.maxGold)
        {
            _txtGoldNum.text = string.Format("{0}", string.Format("{0:n0}", info.minGold));
        }
        else
        {
            _txtGoldNum.text = string.Format("{0}-{1}", string.Format("{0:n0}", info.minGold),
                string.Format("{0:n0}",info.maxGold));
        }

        // A card count of zero hides the card row.
        if (info.dropItemNum == 0)
        {
            _rtfCard.gameObject.SetActive(false);
        }
        else
        {
            _rtfCard.gameObject.SetActive(true);
            _txtCardNum.text = info.dropItemNum.ToString();
        }
    }
    #endregion

    #region UI Handle
    private void OnClickClose()
    {
		AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
    }
    #endregion
}
