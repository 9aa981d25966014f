using UnityEngine;
using UnityEngine.UI;

// Tells the player why a level-up can't be done: not enough gold, or not enough cards of the dobble or power.
public class DialogLevelUpError : UIBase
{
    public enum BuyErrorType
    {
        GoldNotEnough,
        DobbleNotEnough,
        PowerNotEnough,
    }

    [SerializeField]
    private Text _txtMessage;

    [SerializeField]
    private Button _btnOK;

    void Start()
    {
        _btnOK.onClick.AddListener(OnClickOK);
    }

    protected override void OnEscape()
    {
        OnClickOK();
    }

    public void InitUI(BuyErrorType type, int amount, string name = "")
    {
        if (type == BuyErrorType.GoldNotEnough)
        {
            _txtMessage.text = string.Format(LocalizationManager.Get("LOC_LEVELUP_GOLD_NOT_ENOUGH"), amount);
        }
        else
        {
            _txtMessage.text = string.Format(LocalizationManager.Get("LOC_LEVELUP_CARD_NOT_ENOUGH"), amount, name);
        }
    }

    private void OnClickOK()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Close(this);
    }
}
