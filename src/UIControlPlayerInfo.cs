using UnityEngine;
using UnityEngine.UI;

// The player's bar at the top of the screens (form "UIFixedPlayerInfo"): name, level, gold, gems and energy.
public class UIControlPlayerInfo : UIBase
{
    [SerializeField] private Text _txtName;
    [SerializeField] private Text _txtLevel;
    [SerializeField] private Text _txtGold;
    public Text _txtGem;
    [SerializeField] private Text _txtEnergy;
    public GameObject GoldGO;
    public GameObject GemGO;
    public GameObject EnergyPanel;

    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshPlayerInfo();
        EventDispatcher.Instance.RegistEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("GemChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("EnergyChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("PlayerIconOrNameChanged", RefreshPlayerInfo);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.Instance.RemoveEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("GemChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("EnergyChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("PlayerIconOrNameChanged", RefreshPlayerInfo);
    }

    protected override void Init(object userData)
    {
        RefreshPlayerInfo();
    }

    public void RefreshPlayerInfo(EventBase eb = null)
    {
        GameInfo gameInfo = UserProfile.current.gameInfo;
        _txtName.text = UserProfile.current.userInfo.nickname;
        _txtLevel.text = gameInfo.level.ToString();
        _txtGold.text = string.Format("{0:n0}", gameInfo.gold);
        _txtGem.text = string.Format("{0:n0}", gameInfo.gem);
        _txtEnergy.text = gameInfo.energy.ToString();
    }
}
