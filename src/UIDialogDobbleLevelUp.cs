/*
 * Shows a character level-up dialog. SetDobbleData stores the character and its current skill
 * data, resets the info rows, spawns the character art and starts a one-second tween from 1 to 0
 * after a half-second delay. Each tween step runs OnUpdateSlider, which drains the card slider and
 * counter and fades in the title. When the value reaches 0 it runs OnLevelUpFinished once, which
 * animates the parameter rows, shows the attack-power gain, schedules the reward text, raises the
 * character's level, loads the next skill data and reveals the OK button. OnClose, reached from
 * that button or from escape, logs analytics, raises OnLevelUpComplete with the reward and closes
 * the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogDobbleLevelUp : UIBase
{
    /// <summary>
    /// _lineStr marks a multi-line parameter description, and _colorBeginStr cuts a description at
    /// its first rich-text color tag; any description containing that tag also turns on the
    /// parameter arrow.
    /// </summary>
    private const string _lineStr = "\n";
    private const string _colorBeginStr = "<color";

    /// <summary>
    /// Raised from OnClose with _rewardNum, the levelUpReward of the skill data held when the fill
    /// animation finished.
    /// </summary>
    public event Callback<int> OnLevelUpComplete;

    public CanvasGroup _levelUpTitle;
    public UIControlDobbleStar _dobbleStar;

    public Text _levelNum;
    public GameObject _dobbleContainer;
    [SerializeField]
    private UIControlLevelUpBar _levelUpBar;
    public Slider _sliderCard;
    public Text _txtLevel;
    public Text _txtFill;
    [SerializeField]
    private Image _imgCardInBar;
    [SerializeField]
    private Sprite _spriteCardDobble;
    public ParticleSystem _levelUpTitleEFF;
    public ParticleSystem _levelUpEFF;

    [Header("Info:")]
    public Text _txtName;
    [SerializeField]
    private List<Text> _listLevelUpDescTxt;
    [SerializeField]
    private List<CanvasGroup> _listLevelUpBG;
    [SerializeField]
    private List<CanvasGroup> _listLevelUpBGEffect;
    [SerializeField]
    private List<Text> _listLevelUpUpdateTxt;
    [SerializeField]
    private Image _imgArrowForPower;
    [SerializeField]
    private Image _imgArrowForPara;
    [SerializeField]
    private Text _textMatchPower;
    [SerializeField]
    private GameObject _goReward;
    [SerializeField]
    private Text _textReward;

    public Button BtnOk;

    private GameObject _currDobbleCharacter;
    private DobbleCharacterProperty _currentDobbleProperty;
    private DobbleSkillProperty _currentSkillProperty;
    private int _rewardNum;

    /// <summary>
    /// Gates OnUpdateSlider so that OnLevelUpFinished runs once per SetDobbleData call: it is set
    /// true there and cleared when the tween reaches 0.
    /// </summary>
    private bool isAvailableUpdateSlider;
    /// <summary>
    /// Rows are staggered by _delayTime and each tween lasts _fadeOutTime. Row i starts growing at
    /// 0.2*i seconds and its text fades in from 0.2*(i+1), so row 2 starts at 0.4s and its text at
    /// 0.6s.
    /// </summary>
    private float _fadeOutTime = 0.5f;
    private float _delayTime = 0.2f;

    /// <summary>
    /// OK stays hidden until the fill animation ends, so neither the button nor OnEscape can close
    /// the dialog early. The level-up sound plays when the component wakes.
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
    /// Escape closes the dialog only while OK is shown and clickable, which is after
    /// OnLevelUpFinished has run.
    /// </summary>
    protected override void OnEscape()
    {
        if (BtnOk.isActiveAndEnabled && BtnOk.interactable)
        {
            OnClose();
        }
    }

    public void SetDobbleData(DobbleCharacterProperty currentDobbleProperty, DobbleSkillProperty currentSkillProperty, Sprite dobbleIconSprite, string artAssets = null)
    {
        _imgCardInBar.sprite = _spriteCardDobble;
        _currentDobbleProperty = currentDobbleProperty;
        _currentSkillProperty = currentSkillProperty;
        _levelUpTitle.alpha = 0;
        // The progress header receives 0 and the next level number; for example, skill level 3
        // passes 0 and "4" into the localized format.
        _levelNum.text = string.Format(LocalizationManager.Get("LOC_PROFILE_PVEPROGRESS"), 0, (currentSkillProperty.level + 1).ToString());

        if (artAssets != null)
        {
            // Destroys the previous model, so repeated calls leave only one character under the
            // container.
            if (_currDobbleCharacter != null)
            {
                Destroy(_currDobbleCharacter);
            }
            GameObject dobbleCharacter = ResourceManager.instance.GetAsset<GameObject>(artAssets);
            _currDobbleCharacter = Instantiate(dobbleCharacter);
            _currDobbleCharacter.transform.SetParent(_dobbleContainer.transform);
            _currDobbleCharacter.transform.localPosition = Vector3.zero;
            // Scales the model to 1.1 while keeping the sign of the prefab's z scale, so a model
            // mirrored on z stays mirrored.
            _currDobbleCharacter.transform.localScale = new Vector3(1.1f, 1.1f, Mathf.Sign(_currDobbleCharacter.transform.localScale.z));
            _currDobbleCharacter.GetComponentInChildren<UIDobbleAnimatorCtrl>().Win();
        }

        _txtLevel.text = currentSkillProperty.level.ToString();
        // The counter starts full, for example "20/20" when levelUpCard is 20, and OnUpdateSlider
        // counts it down.
        _txtFill.text = currentSkillProperty.levelUpCard + "/" + currentSkillProperty.levelUpCard;
        _sliderCard.value = 1;
        isAvailableUpdateSlider = true;

        // After 0.5s, tweens a value from 1 to 0 over one second and calls OnUpdateSlider on each
        // step.
        LeanTween.value(gameObject, 1, 0, 1).setDelay(0.5f).setOnUpdate(OnUpdateSlider);

        _txtName.text = LocalizationManager.Get(currentDobbleProperty.name);
        _dobbleStar.SetStarNum(_currentSkillProperty.dobbleStar);

        // Resets the info rows so that OnLevelUpFinished can grow them from zero height.
        CleanInfo();
    }

    /// <summary>
    /// Clears every description and update text, collapses each row background, each effect and
    /// both arrows to zero Y scale, and hides each row's parent until OnLevelUpFinished turns it
    /// back on.
    /// </summary>
    private void CleanInfo()
    {
        foreach (var levelUpUpdateTxt in _listLevelUpDescTxt)
        {
            levelUpUpdateTxt.text = string.Empty;
        }
        foreach (var levelUpUpdateTxt in _listLevelUpUpdateTxt)
        {
            levelUpUpdateTxt.text = string.Empty;
        }
        foreach (var canvasGroup in _listLevelUpBG)
        {
            canvasGroup.gameObject.transform.localScale = new Vector3(1, 0, 1);
            canvasGroup.gameObject.transform.parent.gameObject.SetActive(false);
        }
        foreach (var canvasGroup in _listLevelUpBGEffect)
        {
            canvasGroup.gameObject.transform.localScale = new Vector3(1, 0, 1);
        }
        _imgArrowForPower.gameObject.transform.localScale = new Vector3(1, 0, 1);
        _imgArrowForPara.gameObject.transform.localScale = new Vector3(1, 0, 1);
    }


    /// <summary>
    /// Takes the tween value as it runs from 1 down to 0. With levelUpCard 20 and a value of 0.5,
    /// the counter reads "10/20" and the title alpha is 0.5.
    /// </summary>
    private void OnUpdateSlider(float currentPercent)
    {
        if (isAvailableUpdateSlider)
        {
            _sliderCard.value = currentPercent;
            _txtFill.text = (int)(_currentSkillProperty.levelUpCard * currentPercent) + "/" + _currentSkillProperty.levelUpCard;
            _levelUpTitle.alpha = 1 - currentPercent;
            // Relies on the tween ending on exactly 0. The flag is cleared before the call, so a
            // further update at 0 cannot run OnLevelUpFinished a second time.
            if (currentPercent == 0)
            {
                isAvailableUpdateSlider = false;
                OnLevelUpFinished();
            }
        }
    }

    /// <summary>
    /// Reads _currentSkillProperty as the level being left, then near the end replaces it with the
    /// new level's skill data.
    /// </summary>
    private void OnLevelUpFinished()
    {
        Debug.Log("OnLevelUpFinished");
        _levelUpTitleEFF.gameObject.SetActive(true);
        _levelUpEFF.gameObject.SetActive(true);

        bool isArrowOn = false;
        // Builds one row per power parameter: row i's parent is shown, and its background and
        // effect grow to full height on the staggered schedule.
        for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
        {
            _listLevelUpBG[i].gameObject.transform.parent.gameObject.SetActive(true);
            string levelDescSrc = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            // For a multi-line description, newlines become spaces and only the text before the
            // first "<color" is shown.
            if (levelDescSrc.Contains(_lineStr))
            {
                string levelDesc = levelDescSrc.Replace(_lineStr, " ");
                string[] descArray = levelDesc.Split(new string[] { _colorBeginStr }, System.StringSplitOptions.None);
                if (descArray.Length > 1)
                {
                    isArrowOn= true;
                    _listLevelUpDescTxt[i].text = descArray[0];
                    LeanTween.alphaCanvas(_listLevelUpBG[i], 0.5f, _fadeOutTime).setDelay(_delayTime * i);
                    LeanTween.scaleY(_listLevelUpBG[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                    LeanTween.scaleY(_listLevelUpBGEffect[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                    // Sets the text alpha to 0 at once, then fades it to 1 one stagger step after
                    // its row starts.
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * (i + 1));
                }
                else
                {
                    _listLevelUpDescTxt[i].text = descArray[0];
                    LeanTween.alphaCanvas(_listLevelUpBG[i], 0.5f, _fadeOutTime).setDelay(_delayTime * i);
                    LeanTween.scaleY(_listLevelUpBG[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                    LeanTween.scaleY(_listLevelUpBGEffect[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                    LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * (i + 1));
                }
            }
            else
            {
                // A single-line description is shown whole, including its color tags, and its
                // effect also fades to alpha 0.
                string[] descArray = levelDescSrc.Split(new string[] { _colorBeginStr }, System.StringSplitOptions.None);
                if (descArray.Length > 1)
                {
                    isArrowOn = true;
                }
                _listLevelUpDescTxt[i].text = levelDescSrc;
                LeanTween.alphaCanvas(_listLevelUpBG[i], 0.5f, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.alphaCanvas(_listLevelUpBGEffect[i], 0f, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.scaleY(_listLevelUpBG[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.scaleY(_listLevelUpBGEffect[i].gameObject, 1, _fadeOutTime).setDelay(_delayTime * i);
                LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 0, 0);
                LeanTween.alphaText(_listLevelUpDescTxt[i].rectTransform, 1, _fadeOutTime).setDelay(_delayTime * (i + 1));
            }
        }

        bool isPowerUpArrowOn = false;
        // Looks up the next level's attack power, capped at 10. Level 4 looks up level 5, while
        // level 10 looks up level 10 itself, which gives no gain.
        int nextLevel = (_currentDobbleProperty.level < 10) ? (_currentDobbleProperty.level + 1) : 10;
        float powerDif = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(_currentDobbleProperty.powerUpID, nextLevel).attackPower - _currentSkillProperty.attackPower;
        isPowerUpArrowOn = powerDif > 0;
        if (!isPowerUpArrowOn)
        {
            _textMatchPower.text = _currentSkillProperty.attackPower.ToString();
            _imgArrowForPower.gameObject.SetActive(false);
        }
        else
        {
            // Appends the gain in green; for example, attack 12 with a next-level attack of 15
            // shows 12 followed by a green "+ 3".
            string addString = string.Format("<color=#22AC50FF> + {0}</color>", powerDif);
            _textMatchPower.text = _currentSkillProperty.attackPower.ToString() + addString;
            LeanTween.scaleY(_imgArrowForPower.gameObject, 1, 0.3f);
            // After growing in, the power arrow bobs between its position and local Y 10
            // indefinitely.
            LeanTween.moveLocalY(_imgArrowForPower.gameObject, 10, 0.5f).setDelay(0.3f).setLoopPingPong();
        }

        // The parameter arrow appears only if at least one description contained "<color".
        if (!isArrowOn)
        {
            _imgArrowForPara.gameObject.SetActive(false);
        }
        else
        {
            LeanTween.scaleY(_imgArrowForPara.gameObject, 1, 0.3f);
            LeanTween.moveLocalY(_imgArrowForPara.gameObject, 190, 0.5f).setDelay(0.3f).setLoopPingPong();
        }

        // The reward is read from the outgoing level's data before _currentSkillProperty is
        // replaced below, and its text appears 0.8s later.
        _rewardNum = _currentSkillProperty.levelUpReward;
        LeanTween.delayedCall(0.8f, () =>
        {
            // The reward text and object are optional and are skipped when not assigned.
            if (_textReward != null)
            {
                _textReward.text = LocalizationManager.Get("LOC_CONGRATULATIONS") + " +" + _rewardNum.ToString();
            }
            if (_goReward != null)
            {
                _goReward.gameObject.SetActive(true);
            }
        });

        if (_currentDobbleProperty != null)
        {
            // Raises the level on the shared property object, logs the milestone, then loads skill
            // data for the new level so the stars and bar reflect it.
            _txtLevel.text = (_currentDobbleProperty.level + 1).ToString();
            _currentDobbleProperty.level++;
            MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.DOBBLE_LEVEL, "dobble_level_" + _currentDobbleProperty.level.ToString());
            _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(_currentDobbleProperty.powerUpID, _currentDobbleProperty.level);
            _dobbleStar.SetStarNum(_currentSkillProperty.dobbleStar);
        }

        // At level 10 the bar is emptied and flagged as top level; otherwise it starts at 0 of the
        // new level's card requirement.
        if (_currentDobbleProperty.level == 10)
        {
            _levelUpBar.InitBar(0, 0);
            _levelUpBar.IsTopLevel = true;
        }
        else
        {
            _levelUpBar.InitBar(0, _currentSkillProperty.levelUpCard);
        }
        // Shown last, so closing is possible only after every state change above has been made.
        BtnOk.gameObject.SetActive(true);
    }

    #endregion

    #region Button Click Method

    private void OnClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        // Picks the dobble or power screen types depending on whether a character property was
        // set; SetDobbleData always sets one.
        MonoSingleton<UIManager>.instance.TopScreenType = (_currentDobbleProperty != null) ? AnalyticsLogger.EScreenType.SCREEN_FEEDBACK_DOBBLELEVEL_DOBBLE : AnalyticsLogger.EScreenType.SCREEN_FEEDBACK_DOBBLELEVEL_POWER;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen((_currentDobbleProperty != null) ? AnalyticsLogger.EScreenType.LEVELUP_DOBBLE : AnalyticsLogger.EScreenType.LEVELUP_POWER, 
            MonoSingleton<UIManager>.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        
        if (OnLevelUpComplete != null)
        {
            OnLevelUpComplete(_rewardNum);
        }
        // Event handlers run before the dialog is closed through UIManager.
        MonoSingleton<UIManager>.instance.Close(this);
    }

    #endregion
}
