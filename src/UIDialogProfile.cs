using UnityEngine;
using UnityEngine.UI;

// Another player's profile: name, level and duel points, from the arena's player info or from the server by id.
public class UIDialogProfile : UIBase
{
    [SerializeField] private Text _txtName;
    [SerializeField] private Text _txtLevel;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private Image _imgIcon;
    [SerializeField] private Button _btnClose;

    void Start()
    {
        _btnClose.onClick.AddListener(OnEscape);
    }

    protected override void OnEscape()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.CloseTop();
    }

    public void Init(AiPVPPlayerInfo info)
    {
        Show(info.nickName, info.icon, info.level, info.duelPoint);
    }

    public void Init(Friend friend)
    {
        Show(friend.name, friend.icon, friend.level, friend.duelPoint);
    }

    public void Init(UserLadderInfo info)
    {
        InitbyID(info.userId);
    }

    public void InitbyID(string playerId)
    {
        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo((SimplifiedPlayerInfo info) =>
        {
            Show(info.nickName, info.iconId, GamePlayDataManager.instance.GetLevelByExp(info.exp), info.duelPoint);
        }, playerId);
    }

    void Show(string nickName, string icon, int level, int duelPoint)
    {
        _txtName.text = nickName;
        _txtLevel.text = level.ToString();
        _txtDuelPoint.text = string.Format("{0:n0}", duelPoint);
        _imgIcon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(icon) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }
}
