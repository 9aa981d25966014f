/*
 * Pages through help screenshots passed in as userData, one tap anywhere on the dialog per page.
 * Init builds one page mark per sprite by cloning a template component. It then shows the first
 * sprite, message and text block, and fills the fixed labels. Next moves to the following page,
 * swapping the highlighted mark, sprite, message and text block. From the second page on, it moves
 * the screenshot into the framed root at a fixed position and size. The close button appears once
 * the last page is reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIDialogKeyRewardHelp : UIBase, IEventSystemHandler, IPointerClickHandler
{
    [SerializeField]
    private RectTransform _rtfScreenRoot;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private Image _imgScreen;
    [SerializeField]
    private List<GameObject> _goTextList;
    [SerializeField]
    private Text _txtTutorialMsg;

    [SerializeField]
    private Text _1_txtArenaName;
    [SerializeField]
    private Text _1_txtComboNeed;
    [SerializeField]
    private Text _2_txtComboNeed;
    [SerializeField]
    private Text _4_txtGetMore;
    [SerializeField]
    private Text _4_txtGold;


    private int curIndex;

    private List<Sprite> spTutorialList = new List<Sprite>();

    /// <summary>
    /// Localization keys for the message, indexed by page; Init and Next read it without a bounds
    /// check, so it needs at least as many entries as there are sprites.
    /// </summary>
    List<string> helpContents = new List<string>()
    {
        "LOC_KEYREWARDS_ACTIVEPLAYER_TUT_MSG_1",
        "",
        "LOC_KEYREWARDS_ACTIVEPLAYER_TUT_MSG_2",
        "LOC_KEYREWARDS_ACTIVEPLAYER_TUT_MSG_3"
    };

    [SerializeField]
    GameObject _goMarkRoot;
    [SerializeField]
    Image _imgMark;
    /// <summary>
    /// Page indicator: setting isMark colors the mark as highlighted or normal, and the property
    /// has no getter.
    /// </summary>
    [Serializable]
    private class UIControlMark : MonoBehaviour
    {
        public GameObject goRoot;
        public Image imgMark;
        private Color32 COLOR_HIGHLIGHT = new Color32(131, 100, 154, 255);
        private Color32 COLOR_NORMAL = new Color32(59, 45, 69, 255);
        public bool isMark
        {
            set
            {
                if (value)
                {
                    imgMark.color = COLOR_HIGHLIGHT;
                }
                else
                {
                    imgMark.color = COLOR_NORMAL;
                }
            }
        }
    }
    private List<UIControlMark> uiMarkList = new List<UIControlMark>();

    private Vector2 pos_step_2 = new Vector2(0, 8f);
    private Vector2 size_step_2 = new Vector2(890, 905);

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        Next();
    }

    private void Start()
    {
        _btnClose.onClick.AddListener(OnClose);
    }

    protected override void Init(object userData)
    {
        base.Init(userData);
        // userData must be a List<Sprite>; the as cast gives null for anything else.
        spTutorialList = userData as List<Sprite>;

        // The template component is added to the mark root and cloned once per sprite beside it;
        // only the first clone starts highlighted.
        UIControlMark uiMarkShow = _goMarkRoot.AddComponent<UIControlMark>();
        uiMarkShow.goRoot = _goMarkRoot;
        uiMarkShow.imgMark = _imgMark;
        for (int i = 0; i < spTutorialList.Count; i++)
        {
            UIControlMark uiMark = GameObject.Instantiate<UIControlMark>(uiMarkShow);
            uiMark.name = (i + 1).ToString();
            uiMark.transform.SetParent(_goMarkRoot.transform.parent, false);
            uiMark.goRoot.SetActive(true);
            uiMark.isMark = false;
            uiMarkList.Add(uiMark);
        }
        if (uiMarkList.Count > 0)
        {
            uiMarkList[0].isMark = true;
        }

        curIndex = 0;
        // With a single page the close button shows at once.
        if (spTutorialList.Count == curIndex + 1)
        {
            _btnClose.gameObject.SetActive(true);
        }
        else
        {
            _btnClose.gameObject.SetActive(false);
        }
        if (spTutorialList.Count > 0)
        {
            // On the first page the screenshot is lifted out of the framed root to its parent at
            // sibling index 2, and the frame stays hidden.
            _rtfScreenRoot.gameObject.SetActive(false);
            _imgScreen.sprite = spTutorialList[curIndex];
            _imgScreen.transform.SetParent(_rtfScreenRoot.transform.parent);
            _imgScreen.transform.SetSiblingIndex(2);
            _txtTutorialMsg.text = LocalizationManager.Get(helpContents[curIndex]);
        }
        _1_txtArenaName.text = LocalizationManager.Get("LOC_ARENA") + " 1";
        _1_txtComboNeed.text = string.Format(LocalizationManager.Get("LOC_KEYREWARDS_COMBO") + " = 1", 1 * 3);
        _2_txtComboNeed.text = string.Format(LocalizationManager.Get("LOC_KEYREWARDS_COMBO"), 1 * 3);
        _4_txtGetMore.text = string.Format(LocalizationManager.Get("LOC_KEYREWARDS_GET_MORE"), 3);
        _4_txtGold.text = LocalizationManager.Get("LOC_GOLD");


        // _goTextList is indexed by page too, and index 0 is used even when the sprite list is
        // empty.
        for (int i = 0; i < _goTextList.Count; i++)
        {
            _goTextList[i].SetActive(false);
        }
        _goTextList[curIndex].SetActive(true);
    }

    protected override void OnEscape()
    {
        // Escape closes only when curIndex equals the sprite count, which one tap past the last
        // page reaches.
        if (curIndex == spTutorialList.Count)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Advances one page per tap; past the last page curIndex keeps rising and only the close
    /// button is shown.
    /// </summary>
    private void Next()
    {
        curIndex++;
        if (curIndex < spTutorialList.Count)
        {
            uiMarkList[curIndex - 1].isMark = false;
            uiMarkList[curIndex].isMark = true;
            _imgScreen.sprite = spTutorialList[curIndex];
            _goTextList[curIndex - 1].SetActive(false);
            _goTextList[curIndex].SetActive(true);
            // From page 2 on, the screenshot moves into the frame at pos_step_2 with size_step_2.
            if (curIndex > 0)
            {
                _rtfScreenRoot.gameObject.SetActive(true);
                _imgScreen.transform.SetParent(_rtfScreenRoot, false);
                _imgScreen.rectTransform.anchoredPosition = pos_step_2;
                _imgScreen.rectTransform.sizeDelta = size_step_2;

            }
            _txtTutorialMsg.text = LocalizationManager.Get(helpContents[curIndex]);

            if (curIndex == spTutorialList.Count - 1)
            {
                _btnClose.gameObject.SetActive(true);
            }
        }
        else
        {
            _btnClose.gameObject.SetActive(true);
        }
    }

    private void OnClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
    }

}
