/*
 * Displays one rank-reward row: a rank title, a duel-point value and a reward item, on a
 * background that can switch to a highlighted sprite and show the current user's portrait. Init
 * fills the row once. For box rewards it also adds a click handler to the reward image that opens
 * a reward-box dialog in the game's dialog container, and it places a hint marker on that image.
 * SetDuelPoint and SetIsHightLigt update the row after Init.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIControlRewardCell : MonoBehaviour
{
    private const string DIALOG_REWARDBOX = "UIDialogRewardBox";
    private const string GO_HINT = "MessageHint";
    [SerializeField]
    GameObject _goRope;
    [SerializeField]
    Image _imgBG;
    [SerializeField]
    Sprite _spBGNormal;
    [SerializeField]
    Sprite _spBGHightLight;
    [SerializeField]
    Image _imgRewardOwner;

    [SerializeField]
    Text _txtRankTitle;
    [SerializeField]
    Text _txtDuelPoint;
    [SerializeField]
    UIRewardCell _uiRewardCell;
    public int curDuelPoint;

    ItemInfo _itemInfo;

    void Awake()
    {
        // The owner portrait stays hidden until SetIsHightLigt turns it on.
        _imgRewardOwner.gameObject.SetActive(false);
    }

    public void Init(int rank, ItemInfo info, int duelpoint = 0)
    {
        _itemInfo = info;
        // Only the rank-1 row hides the rope object; every other rank leaves it as it is.
        if (rank == 1)
        {
            _goRope.SetActive(false);
        }
        // The localized "LOC_TOP" text is used as a format string whose {0} receives the rank, so
        // rank 3 puts 3 into the title.
        _txtRankTitle.text = string.Format(LocalizationManager.Get("LOC_TOP"), rank);
        _uiRewardCell.SetData(info);
        _txtDuelPoint.text = duelpoint.ToString();

        if (info.type == ItemType.Box)
        {
            // The lambda captures info, so a click opens the dialog for the item passed to this
            // Init call.
            InputListener.Get(_uiRewardCell.ImgReward.gameObject).onPointerClick += (obj, data) =>
            {
                OnClickBox(info);
            };
            // HINT
            GameObject cpMessageHint = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(GO_HINT, true, true);
            var insHint = GameObject.Instantiate(cpMessageHint);
            // The hint is parented under the reward image and moved to the last sibling so it
            // draws above the image, offset by (40, 20) in the image's local space.
            insHint.transform.SetParent (_uiRewardCell.ImgReward.gameObject.transform);
			insHint.GetComponent<RectTransform>().SetAsLastSibling();
            insHint.transform.localPosition = new Vector3(40f,20f,0f);
            insHint.transform.localScale = Vector3.one;
        }
    }

    public void SetDuelPoint(int duelpoint)
    {
        _txtDuelPoint.text = duelpoint.ToString();
    }

    public void SetIsHightLigt(bool b)
    {
        _imgBG.sprite = b ? _spBGHightLight : _spBGNormal;

        // The portrait is shown whether b is true or false; if the icon asset lookup returns null,
        // the default portrait is used.
        _imgRewardOwner.gameObject.SetActive(true);
        _imgRewardOwner.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }
    #region Private buttton
    void OnClickBox(ItemInfo info)
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        GameObject cpRewardBox = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(DIALOG_REWARDBOX, true, true);

        GameObject dlgRewardBox = GameObject.Instantiate(cpRewardBox);
        // The dialog goes into the shared dialog container as its last child so it draws on top,
        // centred and at unit scale, and is then filled with the clicked item.
        dlgRewardBox.transform.SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform);
        dlgRewardBox.GetComponent<RectTransform>().SetAsLastSibling();
        dlgRewardBox.transform.localPosition = Vector3.zero;
        dlgRewardBox.transform.localScale = Vector3.one;
        UIDialogRewardBox uiRewardBox = dlgRewardBox.GetComponent<UIDialogRewardBox>();
        uiRewardBox.Init(info);
    }
    #endregion
}
