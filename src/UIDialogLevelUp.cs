/*
 * Shows a power level-up dialog using the same fill-then-reveal flow. SetPowerData stores the
 * skill and power data, sets the icons, resets the rows and starts a one-second tween from 1 to 0
 * after 0.5s. OnUpdateSlider drains the card counter and fades in the title, then calls
 * OnLevelUpFinished once the value reaches 0. That method animates the description rows, schedules
 * the reward text, raises the level of the power (or of the character, if one is held), loads the
 * next skill data and reveals OK. OnClose logs analytics, raises OnLevelUpComplete with the reward
 * and closes the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// LEVEL UP! ui panel
/// </summary>
public class UIDialogLevelUp : UIBase 
{
    /// <summary>
    /// _lineStr detects multi-line descriptions, and _colorBeginStr cuts them at their first color
    /// tag.
    /// </summary>
    private const string _lineStr = "\n";
    private const string _colorBeginStr = "<color";

    /// <summary>
    /// Raised from OnClose with the level-up reward read in OnLevelUpFinished.
    /// </summary>
    public event Callback<int> OnLevelUpComplete;

    public CanvasGroup _levelUpTitle;
    public Text _levelNum;
    public GameObject _dobbleContainer;
    public Image _imgHeadIcon;
    [SerializeField]
    private UIControlLevelUpBar _levelUpBar;
    public Slider _sliderCard;
    public Text _txtLevel;
    public Text _txtFill;
    [SerializeField]
    private Image _imgCardInBar;
    [SerializeField]
    private Sprite _spriteCardDobble;
    [SerializeField]
    private Sprite _spriteCardPower;
    public ParticleSystem _levelUpTitleEFF;
    public ParticleSystem _levelUpEFF;

    [Header("Info:")]
    public Text _txtName;
    [SerializeField]
    private List<Text> _listLevelUpDescTxt;
    [SerializeField]
    private List<CanvasGroup> _listItemBG;
    [SerializeField]
    private List<CanvasGroup> _listItemBGEffect;
    [SerializeField]
    private Image _imgArrow;
    [SerializeField]
    private GameObject _goReward;
    [SerializeField]
    private Text _textReward;

    public Button BtnOk;

    private GameObject _currDobbleCharacter;
    private DobbleCharacterProperty _currentDobbleProperty;
    private DobblePowerProperty _currentPowerProperty;
    private DobbleSkillProperty _currentSkillProperty;
    private int _rewardNum;

    /// <summary>
    /// Gates OnUpdateSlider so that OnLevelUpFinished runs only once per SetPowerData call.
    /// </summary>
    private bool isAvailableUpdateSlider;
    /// <summary>
    /// Each row starts at _delayTime*i: row 0 starts at once and row 3 at 0.6s, and each fade lasts
    /// _fadeOutTime.
    /// </summary>
    private float _fadeOutTime = 0.5f;
    private float _delayTime = 0.2f;

    /// <summary>
    /// OK stays hidden until the fill animation ends, which also blocks escape, and the level-up
    /// sound plays on wake.
    /// </summary>
    private void Awake()
    {
        BtnOk.onClick.AddListener(OnClose);
        BtnOk.gameObject.SetActive(false);
        AudioManager.Instance.PlaySFX("SFX_LEVELUP", 1f, false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    #region Set UI Method

    /// <summary>
    /// Escape closes the dialog only while OK is shown and clickable.
    /// </summary>
    protected override void OnEscape()
    {
        if (BtnOk.isActiveAndEnabled && BtnOk.interactable)
        {
            OnClose();
        }
    }

    /// <summary>
    /// powerIconSprite becomes the head icon, and the card shown in the bar switches to the power
    /// card sprite.
    /// </summary>
    public void SetPowerData(DobbleSkillProperty currentSkillProperty, DobblePowerProperty currentPowerProperty, Sprite powerIconSprite)
    {
        _imgCardInBar.sprite = _spriteCardPower;
        _currentSkillProperty = currentSkillProperty;
        _currentPowerProperty = currentPowerProperty;
        _levelUpTitle.alpha = 0;
        // The header receives 0 and the next level; for example, level 2 passes 0 and "3".
        _levelNum.text = string.Format(LocalizationManager.Get("LOC_PROFILE_PVEPROGRESS"), 0, (currentSkillProperty.level + 1).ToString());
        _imgHeadIcon.sprite = powerIconSprite;

        _txtLevel.text = currentSkillProperty.level.ToString();
        _txtFill.text = currentSkillProperty.levelUpCard + "/" + currentSkillProperty.levelUpCard;
        _sliderCard.value = 1;

        _txtName.text = LocalizationManager.Get(currentSkillProperty.name);

        // Clears the texts, collapses row backgrounds, effects and the arrow to zero height, and
        // hides the row parents so OnLevelUpFinished can grow them.
        foreach (var levelUpUpdateTxt in _listLevelUpDescTxt)
        {
            levelUpUpdateTxt.text = string.Empty;
        }
        foreach (var canvasGroup in _listItemBG)
        {
            canvasGroup.gameObject.transform.localScale = new Vector3(1, 0, 1);
            canvasGroup.gameObject.transform.parent.gameObject.SetActive(false);
        }
        foreach (var canvasGroup in _listItemBGEffect)
        {
            canvasGroup.gameObject.transform.localScale = new Vector3(1, 0, 1);
        }
        _imgArrow.gameObject.transform.localScale = new Vector3(1, 0, 1);

        isAvailableUpdateSlider = true;

        // After 0.5s, tweens a value from 1 to 0 over one second, calling OnUpdateSlider on each
        // step.
        LeanTween.value(gameObject, 1, 0, 1).setDelay(0.5f).setOnUpdate(OnUpdateSlider);
    }

    /// <summary>
    /// With levelUpCard 20 and a value of 0.25, the counter reads "5/20" and the title alpha is
    /// 0.75.
    /// </summary>
    private void OnUpdateSlider(float currentPercent)
    {
        if (isAvailableUpdateSlider)
        {
            _sliderCard.value = currentPercent;
            _txtFill.text = (int)(_currentSkillProperty.levelUpCard * currentPercent) + "/" + _currentSkillProperty.levelUpCard;
            _levelUpTitle.alpha = 1 - currentPercent;
            // The flag is cleared before the call, so OnLevelUpFinished cannot run twice.
            if (currentPercent == 0)
            {
                isAvailableUpdateSlider = false;
                OnLevelUpFinished();
            }
        }
    }

    private void OnLevelUpFinished()
    {
        Debugger.Log("OnLevelUpFinished");
        _levelUpTitleEFF.gameObject.SetActive(true);
        _levelUpEFF.gameObject.SetActive(true);

        for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
        {
            string levelDescSrc = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            // A multi-line description only sets and fades its text, with newlines turned into
            // spaces and everything from the first "<color" dropped; its row background stays
            // hidden.
            if (levelDescSrc.Contains(_lineStr))
            {
                string levelDesc = levelDescSrc.Replace(_lineStr, " ");
                string[] descArray = levelDesc.Split(new string[] { _colorBeginStr }, System.StringSplitOptions.None);
                if (descArray.Length > 1)
                {
                    _listLevelUpDescTxt[i].text = descArray[0];
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * i);
                }
                else
                {
                    _listLevelUpDescTxt[i].text = descArray[0];
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * i);
                }
            }
            else
            {
                // A single-line description shows its row parent, grows its background and effect,
                // fades the effect out, and then shows the full text.
                _listItemBG[i].gameObject.transform.parent.gameObject.SetActive(true);
                LeanTween.alphaCanvas(_listItemBG[i], 0.5f, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.alphaCanvas(_listItemBGEffect[i], 0f, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.scaleY(_listItemBG[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.scaleY(_listItemBGEffect[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                _listLevelUpDescTxt[i].text = levelDescSrc;
                LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * i);
            }          
        }

        // The reward is taken from the outgoing level before _currentSkillProperty is replaced,
        // and is displayed 0.8s later.
        _rewardNum = _currentSkillProperty.levelUpReward;
        LeanTween.delayedCall(0.8f, () =>
        {
            _textReward.text = LocalizationManager.Get("LOC_CONGRATULATIONS") + " +" + _rewardNum.ToString();
            _goReward.gameObject.SetActive(true);
        });

        // Raises the level on whichever property is held, logs the milestone, and loads skill data
        // for the new level so the bar uses the next card requirement.
        if (_currentDobbleProperty != null)
        {
            _txtLevel.text = (_currentDobbleProperty.level + 1).ToString();
            _currentDobbleProperty.level++;
            MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.DOBBLE_LEVEL, "dobble_level_" + _currentDobbleProperty.level.ToString());
            _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(_currentDobbleProperty.powerUpID, _currentDobbleProperty.level);
        }
        else
        {
            _txtLevel.text = (_currentPowerProperty.level + 1).ToString();
            _currentPowerProperty.level++;

            MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.POWER_LEVEL, "power_level_" + _currentPowerProperty.level.ToString());
            _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(_currentPowerProperty.powerUpID, _currentPowerProperty.level);
        }

        // The arrow grows in and then bobs between its position and local Y 190 indefinitely.
        LeanTween.scaleY(_imgArrow.gameObject, 1, 0.3f);
        LeanTween.moveLocalY(_imgArrow.gameObject, 190, 0.5f).setDelay(0.3f).setLoopPingPong();

        // The top-level check uses the power's level: at 10 the bar is emptied and flagged as top
        // level.
        if (_currentPowerProperty.level == 10)
        {
            _levelUpBar.InitBar(0, 0);
            _levelUpBar.IsTopLevel = true;
        }
        else
        {
            _levelUpBar.InitBar(0, _currentSkillProperty.levelUpCard);
        }
        // OK is shown last, after all level and bar changes have been made.
        BtnOk.gameObject.SetActive(true);
    }

    #endregion

    #region Button Click Method

    private void OnClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        // Screen types depend on whether a character property is held, which SetPowerData does not
        // set.
        MonoSingleton<UIManager>.instance.TopScreenType = (_currentDobbleProperty != null) ? AnalyticsLogger.EScreenType.SCREEN_FEEDBACK_LEVEL_DOBBLE : AnalyticsLogger.EScreenType.SCREEN_FEEDBACK_LEVEL_POWER;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen((_currentDobbleProperty!=null) ? AnalyticsLogger.EScreenType.LEVELUP_DOBBLE : AnalyticsLogger.EScreenType.LEVELUP_POWER, 
            MonoSingleton<UIManager>.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        if (OnLevelUpComplete != null)
        {
            OnLevelUpComplete(_rewardNum);
        }
        MonoSingleton<UIManager>.instance.Close(this);
    }

    #endregion
}
