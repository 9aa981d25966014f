using System;
using UnityEngine;
using UnityEngine.UI;

// A dialog telling the player what they got; its close button closes it and tells the listeners.
public class UIDialogGetReward : UIBase
{
    [SerializeField] private Text _txtContent;
    [SerializeField] private Button _btnClose;

    public event Action onClickClose;

    void Awake()
    {
        _btnClose.onClick.AddListener(OnClickClose);
    }

    public void SetContent(string content)
    {
        _txtContent.text = content;
    }

    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Close(this);
        if (onClickClose != null)
        {
            onClickClose();
        }
    }
}
