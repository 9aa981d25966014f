using UnityEngine;
using UnityEngine.UI;

// A chapter of the chapter page: its number, name, background and the player level that unlocks it.
public class UIControlChapterItem : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private Image _imgBg;
    [SerializeField] private Text _txtChapterNum;
    [SerializeField] private Text _txtChapterName;
    [SerializeField] private Text _txtUnlockDesc;

    [HideInInspector]
    public bool _selected;
    [HideInInspector]
    public int _chapterIndex;

    private bool _locked;

    public event Callback<UIControlChapterItem> OnClick;

    void Awake()
    {
        _button.onClick.AddListener(OnClickItem);
    }

    public void Init(int idx, string name, int needLevel, Sprite bg)
    {
        _chapterIndex = idx;
        _imgBg.sprite = bg;
        _txtChapterNum.text = idx.ToString();
        _txtChapterName.text = LocalizationManager.Get(name);
        _locked = UserProfile.current.gameInfo.level < needLevel;
        _txtUnlockDesc.text = string.Format(LocalizationManager.Get("LOC_UNLOCKCONDITION"), needLevel);
        _txtUnlockDesc.gameObject.SetActive(_locked);
    }

    void OnClickItem()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (!_locked && OnClick != null)
        {
            _selected = true;
            OnClick(this);
        }
    }
}
