/*
 * Shows a terms-of-use or privacy-policy text, loaded from a Resources text asset, in an
 * immediate-mode GUI scroll area with touch-drag scrolling and momentum. SetupContent hides the
 * panel's children, then loads and splits the text into the sections that OnGUI draws every frame,
 * so it must run before the first OnGUI call. The drag handlers move _scrollPos and build
 * momentum; Update lets that momentum coast and clamps the scroll against scrollSize, which OnGUI
 * measures. Closing plays a sound, logs analytics and asks the UI manager to close the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UIDialogTerms : UIBase, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    #region Serializable Fields
    [SerializeField]
    private CanvasGroup cgPanel;
    [SerializeField]
    private RectTransform tfPanel;
    [SerializeField]
    private Button btnClose;
    #endregion

    #region Private Fields
    private List<string> contents;
    #endregion

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Momentum is cleared before the bottom-area check, so even an ignored drag stops any
        // coasting.
        momentum = 0;
        // Drags pressed in the bottom fifth of the screen are ignored. Screen y counts up from the
        // bottom, so on a 1000-pixel-high screen any press below y=200 does not scroll.
        if (eventData.pressPosition.y < Screen.height * 0.2f)
            return;

        isDragging = true;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (eventData.pressPosition.y < Screen.height * 0.2f)
            return;

        isDragging = true;
        _scrollPos.y += eventData.delta.y;

        // Momentum moves 20% of the way toward the latest delta on each event. Starting at 0 with
        // deltas of 10, it becomes 2, then 3.6, so on release it carries a smoothed recent
        // velocity.
        momentum = Mathf.Lerp(momentum, eventData.delta.y, 0.2f);
    }
    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }
    #region Unity Methods

    private void Start()
    {
        btnClose.onClick.AddListener(OnClickClose);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
    #endregion

    #region Implement Methods
    protected override void OnEscape()
    {
        OnClickClose();
    }
    #endregion

    #region Public Methods
    public void SetupContent(string content)
    {
        // Every child of tfPanel is hidden because the text is drawn by OnGUI rather than by those
        // children.
        for (int i = 0; i < tfPanel.childCount; i++)
        {
            tfPanel.GetChild(i).gameObject.SetActive(false);
        }

        string fileName = string.Empty;
        // Any value other than "TermsOfUse" selects the privacy policy file.
        if (content == "TermsOfUse")
        {
            fileName = LocalizationManager.instance.GetTermsInfoByLanguage();
        }
        else
        {
            fileName = LocalizationManager.instance.GetPrivacyPolicyFileNameByLanguage();
        }

        string temp = Resources.Load<TextAsset>("Data/" + fileName).text;
        // Tabs become two spaces before splitting.
        temp = temp.Replace("\t", "  ");

        // The text is split into pieces of at most 10000 characters, and each piece is drawn as
        // its own label.
        contents = SplitContent(temp, 10000);
    }

    /// <summary>
    /// Cuts the text into pieces of at most sectionLength characters, ending each piece just after
    /// the last newline in its window when there is one. With 25000 characters and a newline at
    /// 9950, the first piece is 0..9950 and the next starts at 9951. A window with no newline is
    /// cut at exactly sectionLength, and empty input gives one empty piece.
    /// </summary>
    List<string> SplitContent(string fullContent, int sectionLength)
    {
        List<string> sections = new List<string>();

        int fullLength = fullContent.Length;
        int start = 0;

        while (true)
        {
            int end = Mathf.Min(start + sectionLength, fullLength);
            if (end < fullLength)
            {
                // The backward search starts at end-1 and covers end-start characters, so it stays
                // inside the current window.
                int newline = fullContent.LastIndexOf("\n", end - 1, end - start);
                if (newline >= start)
                    end = newline + 1;
            }
            string section = fullContent.Substring(start, end - start);

            sections.Add(section);

            start = end;
            if (start >= fullLength)
                break;
        }

        return sections;
    }

    void OnGUI()
    {
        GUIStyle labelStyle = new GUIStyle();
        // Font size is 1.8% of screen height, e.g. 18 on a 1000-pixel screen.
        labelStyle.fontSize = (int)(Screen.height * 0.018f);
        labelStyle.wordWrap = true;
        labelStyle.normal.textColor = Color.white;

        // The shared skin's scrollbar widths are saved here and restored at the end, so the
        // 15-pixel setting applies only to this view.
        float oldScrollbarSize = GUI.skin.verticalScrollbar.fixedWidth;
        float oldScrollbarThumbSize = GUI.skin.verticalScrollbarThumb.fixedWidth;

        GUI.skin.verticalScrollbar.fixedWidth = 15f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = 15f;

        GUILayout.BeginArea(new Rect(Screen.width * 0.15f, Screen.height * 0.05f, Screen.width * 0.7f, Screen.height * 0.8f));

        // The position returned by BeginScrollView is discarded, so the scroll comes only from
        // _scrollPos as changed by dragging and Update.
        GUILayout.BeginScrollView(_scrollPos);

        GUILayout.BeginVertical();
        foreach (string section in contents)
        {
            GUILayout.Label(section, labelStyle);
        }
        GUILayout.EndVertical();

        // scrollSize keeps the largest content height seen and never shrinks; Update uses it as
        // the upper clamp.
        scrollSize = Mathf.Max(scrollSize, GUILayoutUtility.GetLastRect().height);

        GUILayout.EndScrollView();

        GUILayout.EndArea();

        GUI.skin.verticalScrollbar.fixedWidth = oldScrollbarSize;
        GUI.skin.verticalScrollbarThumb.fixedWidth = oldScrollbarThumbSize;
    }

    private Vector2 _scrollPos = Vector2.zero;
    private float scrollSize = 0f;
    private float momentum = 0f;
    private bool isDragging = false;

    void Update()
    {
        if (!isDragging)
        {
            // While not dragging, momentum loses 15% per frame (4, 3.4, 2.89...). Once its size is
            // 0.2 or less, it snaps to zero and scrolling stops.
            momentum *= 0.85f;

            if (Mathf.Abs(momentum) > 0.2f)
            {
                _scrollPos.y += momentum;
                _scrollPos.y = Mathf.Clamp(_scrollPos.y, 0f, scrollSize);
            }
            else
            {
                momentum = 0f;
            }
        }
    }
    #endregion

    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
        CloseUI();
    }

    void CloseUI()
    {
        // Running tweens on the panel are cancelled before the screen is logged and closed.
        LeanTween.cancel(tfPanel.gameObject);

        MonoSingleton<AnalyticsLogger>.instance.LogScreen
                (
                    MonoSingleton<AnalyticsLogger>.instance.lastScreenType,
                    AnalyticsLogger.EScreenType.SETTING,
                    AnalyticsLogger.ENavActionType.CLICK_CLOSE,
                    AnalyticsLogger.EScreenContextType.NA,
                    AnalyticsLogger.EScreenSubScreen.NA
                );
        // The settings screen is recorded as the top screen again after this dialog closes.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SETTING;

        MonoSingleton<UIManager>.instance.Close(this);
    }
}
