using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One row of the duel point leaderboard; a tap on it opens the player's profile.
public class UIControlDuelRankCell : MonoBehaviour
{
    [SerializeField] private Text _txtRank;
    [SerializeField] private Text _txtName;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private Image _imgIcon;
    [SerializeField] private Image _imgBg;
    [SerializeField] private Sprite _spOwnBg;

    public Callback<UserLadderInfo> onClickProfile;

    private UserLadderInfo _info;
    public UserLadderInfo info
    {
        get { return _info; }
        set
        {
            _info = value;
            _txtRank.text = value.rank.ToString();
            _txtDuelPoint.text = string.Format("{0:n0}", value.duelPoint);
        }
    }

    void Start()
    {
        InputListener.Get(gameObject).onPointerClick += OnClick;
    }

    public void InitDefault()
    {
        _txtRank.text = string.Empty;
        _txtName.text = string.Empty;
        _txtDuelPoint.text = string.Empty;
        _imgIcon.sprite = MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }

    public void SetOwnCellBG()
    {
        _imgBg.sprite = _spOwnBg;
    }

    public void SetIconAndName(SimplifiedPlayerInfo player)
    {
        _txtName.text = player.nickName;
        _imgIcon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(player.iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }

    void OnClick(object obj, PointerEventData eventData)
    {
        if (_info != null && onClickProfile != null)
        {
            onClickProfile(_info);
        }
    }
}
