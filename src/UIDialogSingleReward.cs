/*
 * Shows a single reward amount with a fixed gem icon and closes on OK. Show opens the dialog
 * through UIManager and assigns itemInfo, whose setter toggles and fills the icon and amount; the
 * sprite set is loaded in Awake and the icon sprite is set in Start. OnClickOk plays a sound,
 * closes the dialog and then passes it to onClickOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogSingleReward : UIBase
{
    #region Inspector Variables
    [SerializeField] private Image _imgIcon;

    [SerializeField] private Text _txtAmount;

    [SerializeField] private Button _btnOk;

    #endregion

    #region Member Variables
    private ItemInfo _itemInfo;
    private const string _shopSpriteSetPath = "ShopSpriteSet";
    private SpriteSet _shopSpriteSet;
    #endregion

    #region Properties

    public ItemInfo itemInfo
    {
        get { return _itemInfo; }
        // A null item hides both the icon and the amount; otherwise only the amount text changes,
        // since Start sets the icon sprite once whatever the item type.
        set
        {
            _itemInfo = value;

            if (_itemInfo == null)
            {
                _imgIcon.gameObject.SetActive(false);
                _txtAmount.gameObject.SetActive(false);

                return;
            }

            _imgIcon.gameObject.SetActive(true);
            _txtAmount.gameObject.SetActive(true);

            _txtAmount.text = _itemInfo.count.ToString();
        }
    }

    #endregion

    public System.Action<UIDialogSingleReward> onClickOk;

    void Awake()
    {
        _btnOk.onClick.AddListener(OnClickOk);
        _shopSpriteSet = ResourceManager.instance.GetAsset<SpriteSet>(_shopSpriteSetPath);
    }

    void Start()
    {
        _imgIcon.sprite = _shopSpriteSet["shop_gem_1"];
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
        // Disable back key when it appears
    }

    void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1f, false);
        Close();

        // The callback runs after Close, so it receives an instance UIManager has already been
        // told to close.
        if (onClickOk != null)
        {
            onClickOk(this);
        }
    }

    private void Close()
    {
        UIManager.instance.Close(this);
    }

    public static UIDialogSingleReward Show(ItemInfo info)
    {
        UIDialogSingleReward popup = Create();
        popup.itemInfo = info;

        return popup;
    }

    private static UIDialogSingleReward Create()
    {
        UIDialogSingleReward result = (UIDialogSingleReward)UIManager.instance.Open("UIDialogSingleReward");

        return result;
    }

    private static RectTransform FindRoot()
    {
        // Returns null when no object exists at that hierarchy path.
        GameObject container = GameObject.Find("UIManager/DialogContainer");
        if (container == null)
        {
            return null;
        }

        RectTransform rectTransform = container.GetComponent<RectTransform>();
        return rectTransform;
    }
}
