/*
 * Drives a shared loading overlay. Callers toggle a loading panel and a separate blocking panel,
 * push status text through UpdateProgress, and report failures through ErrorMessage, which reveals
 * a close button that dismisses the loading panel. Update animates trailing dots at intervals of
 * just over 0.4 seconds of real time, so the animation keeps running even when the time scale is
 * zero. isLoading is true while either panel is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingManager : MonoSingleton<LoadingManager>
{
    [SerializeField]
    private GameObject loadingPanel;
    [SerializeField]
    private GameObject blockPanel;
    [SerializeField]
    private Text loadingProgress;
    [SerializeField]
    private Text errorMessage;
    [SerializeField]
    private Text txtLoading;
    [SerializeField]
    private Image imgLoading;
    [SerializeField]
    private Button CloseBtn;
    [SerializeField]
    private Text _txtLoading2;
    private int index;
    /// <summary>
    /// Format strings cycled by Update for _txtLoading2, where {0} takes the current message, e.g.
    /// "Loading" then "Loading." up to "Loading...".
    /// </summary>
    private string[] loadingTexts = new string[]
    {
        "{0}",
        "{0}.",
        "{0}..",
        "{0}..."
    };
    private float lastUpdateTime = -1f;
    private string _message = LocalizationManager.Get("LOC_LOADING");
    public bool isLoading
    {
        get
        {
            return this.loadingPanel.activeSelf || this.blockPanel.activeSelf;
        }
    }
    private void Start()
    {
        this.CloseBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickCloseBtn));
        this.lastUpdateTime = UnityEngine.Time.realtimeSinceStartup;
        this.index = 0;
    }
    public string message
    {
        get
        {
            return this._message;
        }
        set
        {
            // Null is stored as empty, so the string.Format call in Update always gets a string.
            this._message = (value ?? string.Empty);
        }
    }
    private void Update()
    {
        if (UnityEngine.Time.realtimeSinceStartup - this.lastUpdateTime <= 0.4f)
        {
            return;
        }
        this.lastUpdateTime = UnityEngine.Time.realtimeSinceStartup;
        this.txtLoading.text = this.loadingTexts[this.index];
        this._txtLoading2.text = string.Format(this.loadingTexts[this.index], this._message);
        // Steps through 0, 1, 2, 3 and wraps back to 0, so the dot count repeats.
        this.index = (this.index + 1) % this.loadingTexts.Length;
    }
    private void OnGUI()
    {
    }
    public void ShowBlock()
    {
        this.blockPanel.SetActive(true);
    }
    public void HideBlock()
    {
        this.blockPanel.SetActive(false);
    }
    public void ShowLoading()
    {
        // Clears any earlier error, so a new loading pass starts without stale text.
        this.errorMessage.text = string.Empty;
        this.loadingPanel.SetActive(true);
    }
    public void HideLoading()
    {
        this.loadingPanel.SetActive(false);
    }
    public void UpdateProgress(string state)
    {
        this.message = state;
    }
    public void ErrorMessage(string error)
    {
        this.errorMessage.text = error;
        this.CloseBtn.gameObject.SetActive(true);
    }
    private void OnClickCloseBtn()
    {
        this.CloseBtn.gameObject.SetActive(false);
        this.loadingPanel.SetActive(false);
    }
}
