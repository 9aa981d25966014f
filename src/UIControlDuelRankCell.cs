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
    [SerializeField] private UIRewardCell _rewardCell;

    public Callback<UserLadderInfo> onClickProfile;

    private UserLadderInfo _info;
    public UserLadderInfo info
    {
        get { return _info; }
        set
        {
            _info = value;
            _txtRank.text = value == null ? string.Empty : value.rank.ToString();
            _txtDuelPoint.text = value == null ? string.Empty : string.Format("{0:n0}", value.duelPoint);
        }
    }

    // A row of the MMR leaderboard (UIDialogPWWRanking).
    public UserMMRRankInfo mmrInfo
    {
        set
        {
            _txtRank.text = value == null ? string.Empty : value.rank.ToString();
            _txtName.text = value == null ? string.Empty : value.nickName;
            _txtDuelPoint.text = value == null ? string.Empty : string.Format("{0:n0}", value.mmr);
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
        SetIconAndName(player.nickName, player.iconId);
    }

    public void SetIconAndName(string nickName, string iconId)
    {
        _txtName.text = nickName;
        _imgIcon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }

    // The reward of the row's rank (UIDialogDuelRanking).
    public void InitReward(ItemInfo reward)
    {
        _rewardCell.gameObject.SetActive(reward != null);
        if (reward != null)
        {
            _rewardCell.SetData(reward);
        }
    }

    void OnClick(object obj, PointerEventData eventData)
    {
        if (_info != null && onClickProfile != null)
        {
            onClickProfile(_info);
        }
    }
}
