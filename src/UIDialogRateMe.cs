using UnityEngine;
using UnityEngine.UI;

// The rate-the-game prompt after an arena win: no thanks, rate, or later (MBButton Option1..3).
public class UIDialogRateMe : MonoBehaviour
{
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtMessage;
    [SerializeField] private Button _btnNoThanks;
    [SerializeField] private Button _btnRate;
    [SerializeField] private Button _btnLater;
    [SerializeField] private Text _txtNoThanks;
    [SerializeField] private Text _txtRate;
    [SerializeField] private Text _txtLater;

    public Callback<MBButton> onResult;

    public static UIDialogRateMe Show(string title, string message, string noThanks, string rate, string later)
    {
        UIDialogRateMe dialog = Instantiate(Resources.Load<GameObject>("UIDialogRateMe")).GetComponent<UIDialogRateMe>();
        dialog._txtTitle.text = title;
        dialog._txtMessage.text = message;
        dialog._txtNoThanks.text = noThanks;
        dialog._txtRate.text = rate;
        dialog._txtLater.text = later;
        dialog._btnNoThanks.onClick.AddListener(() => dialog.OnClick(MBButton.Option1));
        dialog._btnRate.onClick.AddListener(() => dialog.OnClick(MBButton.Option2));
        dialog._btnLater.onClick.AddListener(() => dialog.OnClick(MBButton.Option3));
        return dialog;
    }

    void OnClick(MBButton button)
    {
        Destroy(gameObject);
        if (onResult != null)
        {
            onResult(button);
        }
    }
}
