/*
 * A message box that a caller fills through one of the Init overloads, each of which also
 * activates it. The five-argument form shows both buttons and defaults their labels to localized
 * continue and cancel. The four-argument form hides cancel. Yes hides the box and runs the stored
 * callback only when one was given; cancel and escape hide it with a back sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogPVPMessage : UIBase
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private Button _btnYes;
    [SerializeField]
    private Button _btnCancel;

    Callback onClickConfirm;
    
    private void Start()
    {
        _btnYes.onClick.AddListener(OnClickYes);
        _btnCancel.onClick.AddListener(OnClickCancel);
    }

    void Update ()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        OnClickCancel();
    }

    /// <summary>
    /// Passes two nulls so both labels take their localized defaults and the cancel button shows.
    /// </summary>
    public void Init(string title,string content, Callback onClickOk)
    {
        Init(title, content, null, null, onClickOk);
    }

    /// <summary>
    /// Null labels fall back to localized defaults; a null callback is stored as is and leaves Yes
    /// inert.
    /// </summary>
    public void Init(string title, string content, string optionYes = null, string optionNo = null, Callback onClickOk = null)
    {
        onClickConfirm = onClickOk;
        _txtTitle.text = title;
        _txtContent.text = content;
        optionYes = optionYes == null ? LocalizationManager.Get("LOC_CONTINUE") : optionYes;
        optionNo = optionNo == null ? LocalizationManager.Get("LOC_CANCEL") : optionNo;
        _btnYes.GetComponentInChildren<Text>(true).text = optionYes;
        _btnCancel.GetComponentInChildren<Text>(true).text = optionNo;
        _btnCancel.gameObject.SetActive(true);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Single-button form: cancel is hidden, so escape, which calls OnClickCancel, still closes the
    /// box.
    /// </summary>
    public void Init(string title, string content, string optionYes = null, Callback onClickOk = null)
    {
        onClickConfirm = onClickOk;
        _txtTitle.text = title;
        _txtContent.text = content;
        optionYes = optionYes == null ? LocalizationManager.Get("LOC_CONTINUE") : optionYes;
        _btnYes.GetComponentInChildren<Text>(true).text = optionYes;
        _btnYes.gameObject.SetActive(true);
        _btnCancel.gameObject.SetActive(false);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// With no callback stored, Yes does nothing and the box stays open.
    /// </summary>
    public void OnClickYes()
    {
        if (onClickConfirm != null)
        {
            this.gameObject.SetActive(false);
            onClickConfirm();
        }
    }

    public void OnClickCancel()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        this.gameObject.SetActive(false);
    }
}
