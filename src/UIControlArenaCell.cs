using UnityEngine;
using UnityEngine.UI;

// One arena of the arena list: its title, the duel points it needs, whether the player reached it, and its reward box.
public class UIControlArenaCell : MonoBehaviour
{
    [SerializeField] private Image _imgTitleBg;
    [SerializeField] private Image _imgBg;
    [SerializeField] private Text _txtArenaName;
    [SerializeField] private Text _txtArenaIndex;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private GameObject _goLock;
    [SerializeField] private GameObject _goUnlockVFX;
    [SerializeField] private Button _btnArenaBox;

    public Callback<int> onClickArenaBox;

    private SpriteSet _spSetThemeTitleBg;
    private PVPArenaInfo _arenaInfo;

    void Start()
    {
        _btnArenaBox.onClick.AddListener(OnClickArenaBox);
    }

    public void InitThemeItemSp(SpriteSet spriteSet)
    {
        _spSetThemeTitleBg = spriteSet;
    }

    public void InitBgHeight(float height)
    {
        _imgBg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    public void Init(PVPArenaInfo arenaInfo, bool showUnlockVFX = true)
    {
        _arenaInfo = arenaInfo;
        _txtArenaName.text = LocalizationManager.Get(arenaInfo.titleName);
        _txtArenaIndex.text = string.Format(LocalizationManager.Get("LOC_ARENA") + " {0}", arenaInfo.arenaId);
        _txtDuelPoint.text = string.Format("{0:n0}", arenaInfo.duelPoint);
        if (_spSetThemeTitleBg != null)
        {
            _imgTitleBg.sprite = _spSetThemeTitleBg[arenaInfo.arenaId.ToString()];
        }
        bool reached = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.bestDuelPoint) >= arenaInfo.arenaId;
        _goLock.SetActive(!reached);
        _goUnlockVFX.SetActive(showUnlockVFX);
    }

    public void Reset()
    {
        _goUnlockVFX.SetActive(false);
        _arenaInfo = null;
    }

    void OnClickArenaBox()
    {
        if (_arenaInfo != null && onClickArenaBox != null)
        {
            onClickArenaBox(_arenaInfo.arenaId);
        }
    }
}
