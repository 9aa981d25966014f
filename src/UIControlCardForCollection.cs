/*
 * Drives one card tile in the collection screen, which can show either a dobble character card or
 * a power card. InitDobbleCard or InitPowerCard fills the tile from a property object and records
 * which kind of card it holds. They read owned card counts from the user profile inventory and
 * level-up data from DobbleDataManager. A click then passes through OnPointerClick, which picks
 * the attacker or defense handler by dobbleSettingType. Those handlers open a detail dialog or
 * change the defense setup, fire the click callbacks and clear the saved new flag.
 */
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIControlCardForCollection : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Key of the sprite set that supplies power card icons; InitPowerCard looks each skill's icon
    /// name up in it.
    /// </summary>
    private const string POWER_SPRITE_SET = "PowerIcon";

    [SerializeField] private Text _txtID;
    [SerializeField] private UIControlDobbleStar _dobbleStar;
    [SerializeField] private Text _txtLevel;
    [SerializeField] private Image _imgBgCard = null;
    [SerializeField] private Image _imgDobbleCardIcon = null;
    [SerializeField] private Image _imgPowerCardIcon = null;
    /// <summary>
    /// The selection highlight is shown and hidden by alpha through ShowSelectFlag, so its object
    /// stays active and keeps its place in the layout.
    /// </summary>
    [SerializeField] private CanvasGroup _uiSelectFlag = null;
    [SerializeField] private GameObject _goSelectMark = null;
    [SerializeField] private GameObject _goNew;
    [SerializeField] private UIControlLevelUpBar _levelBar;
    [SerializeField] private GameObject _goDobbleLevel = null;
    [SerializeField] private Image _LevelUpPrompt = null;
    [SerializeField] private Image _imgCardInBar = null;
    [SerializeField] private GameObject _goLayoutLevelUp = null;
    [SerializeField] private GameObject _goLayoutUnlock = null;
    [SerializeField] private Text _txtArenaTitle = null;
    [SerializeField] private Text _txtArenaNum = null;
    [SerializeField] private Transform _tfMessage;


    [SerializeField] private Sprite _spriteCardDobble;
    [SerializeField] private Sprite _spriteCardPower;

    /// <summary>
    /// Invoked with the tile's dobble property after a dobble card click is handled, in either
    /// setting mode.
    /// </summary>
    public Callback<DobbleCharacterProperty> OnCardClick = null;
    /// <summary>
    /// Invoked with the tile's power property after a power card click is handled, in either
    /// setting mode.
    /// </summary>
    public Callback<DobblePowerProperty> OnPowerCardClick = null;

    public DobbleCharacterProperty _dobbleProperty;

    public DobblePowerProperty _powerProperty;

    /// <summary>
    /// Skill data for a power card, found in InitPowerCard by power-up id and level; the click
    /// handlers later read its id and isActivated.
    /// </summary>
    private DobbleSkillProperty _skillProperty;

    private SpriteSet _powerSpriteSet;

    /// <summary>
    /// Applied to the background and icon of locked cards; setting the material to null restores
    /// the default look.
    /// </summary>
    private Material grayMaterial;
    /// <summary>
    /// Loads shared assets. Both Init methods use grayMaterial and InitPowerCard uses the sprite
    /// set, so Awake must have run before either Init method is called.
    /// </summary>
    void Awake()
    {
        _powerSpriteSet = ResourceManager.instance.GetAsset<SpriteSet>(POWER_SPRITE_SET);
        grayMaterial = Resources.Load<Material>("Material/CardGray");
    }

    public void InitDobbleCard(DobbleCharacterProperty characterProperty)
    {
        _dobbleProperty = characterProperty;
        // Marks the tile as a dobble card, so the click handlers take their dobble branch.
        _isDobbleCard = true;

        // Resets the toggled elements first, because the same tile can be refilled with another
        // card or another kind of card.
        _uiSelectFlag.alpha = 0;
        _goSelectMark.SetActive(false);
        _goNew.SetActive(false);

        _tfMessage.gameObject.SetActive(false);

        _imgDobbleCardIcon.gameObject.SetActive(true);
        _imgPowerCardIcon.gameObject.SetActive(false);
        _imgCardInBar.sprite = _spriteCardDobble;

        _txtID.text = characterProperty.name;
        _txtLevel.text = characterProperty.level + "";
        // The icon is looked up by the property's icon key in the shared card icon table.
        _imgDobbleCardIcon.sprite = RewardItemUtil.instance.CardIcon[characterProperty.icon];

        // There are three looks. Activated cards use normal colors and the level-up layout. A
        // locked Nordadex dobble, while no Nordadex id is linked, keeps normal colors and shows
        // the unlock layout with a free-offer title and no arena number. Every other locked card
        // is grayed and shows the arena that unlocks it.
        if (characterProperty.isActivated)
        {
            _imgBgCard.material = _imgDobbleCardIcon.material = null;
            _goLayoutLevelUp.SetActive(true);
            _goLayoutUnlock.SetActive(false);
        }
        else
        {
            if (!NordadexAccountDobbleUtility.HasLinkedNordadexId())
            {
                if (NordadexAccountDobbleUtility.IsNordadexDobble(characterProperty.id))
                {
                    _imgBgCard.material = _imgDobbleCardIcon.material = null;
                    _tfMessage.gameObject.SetActive(true);
                    _goLayoutLevelUp.SetActive(false);
                    _goLayoutUnlock.SetActive(true);
                    _txtArenaNum.gameObject.SetActive(false);
                    _txtArenaTitle.text = LocalizationManager.Get("LOC_GETITFORFREE");
                }
                else
                {
                    _imgBgCard.material = _imgDobbleCardIcon.material = grayMaterial;
                    _goLayoutLevelUp.SetActive(false);
                    _goLayoutUnlock.SetActive(true);
                    // Joins the LOC_ARENA text, a space and the arena number, so an unlockArenaNum
                    // of 4 gives that text followed by " 4".
                    _txtArenaNum.text = LocalizationManager.Get("LOC_ARENA") + " " + characterProperty.unlockArenaNum;
                }
            }
            else
            {
                _imgBgCard.material = _imgDobbleCardIcon.material = grayMaterial;
                _goLayoutLevelUp.SetActive(false);
                _goLayoutUnlock.SetActive(true);
                _txtArenaNum.text = LocalizationManager.Get("LOC_ARENA") + " " + characterProperty.unlockArenaNum;
            }
        }

        // Finds the owned stack of this dobble's cards by mapping each inventory item id to a card
        // template and taking the first template whose dobbleId matches. Item ids with no template
        // are skipped.
        InventoryItem inventoryItem = null;
        foreach (InventoryItem item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            DobbleCardTemplateInfo dobbleCardTemplateInfo;
            GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(item.id, out dobbleCardTemplateInfo);
            if (dobbleCardTemplateInfo != null && dobbleCardTemplateInfo.dobbleId == characterProperty.id)
            {
                inventoryItem = item;
                break;
            }
        }

        // The star count and the number of cards needed for the next level come from the skill
        // data for this character's power-up id at its current level.
        DobbleSkillProperty skillProperty = DobbleDataManager.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);

        _dobbleStar.gameObject.SetActive(true);
        _dobbleStar.SetStarNum(skillProperty.dobbleStar);

        // With no matching stack the card count is zero.
        int currentCard = (inventoryItem == null ? 0 : inventoryItem.count);

        // 是否顯示普通升級
        if (_goLayoutLevelUp.activeSelf)
        {
            // The bar is filled only when the level-up layout is active, which is the case only
            // for activated cards.
            _levelBar.InitBar(currentCard, skillProperty.levelUpCard);
        }

        // 是否顯示突破
        if (characterProperty.level < 10)
        {
            // Levels below 10 show the level block; at level 10 or above, both the block and the
            // prompt are hidden.
            _goDobbleLevel.SetActive(true);

            // For example, 5 owned cards with a levelUpCard of 5 shows the prompt, and 3 owned
            // with a levelUpCard of 5 hides it. This check does not depend on activation.
            bool canLevelUp = currentCard >= skillProperty.levelUpCard;
            _LevelUpPrompt.gameObject.SetActive(canLevelUp);

            if (canLevelUp)
            {
                // Cancelling first keeps repeated refreshes from stacking several looping tweens
                // on the prompt.
                LeanTween.cancel(_LevelUpPrompt.gameObject);
                // Puts the prompt back at y = -2 so the loop starts from the same spot each time.
                // After 0.3 s it then bounces between there and y = 8, taking 0.5 s each way,
                // without end.
                _LevelUpPrompt.gameObject.transform.localPosition = new Vector3(_LevelUpPrompt.gameObject.transform.localPosition.x, -2.0f, _LevelUpPrompt.gameObject.transform.localPosition.z);
                LeanTween.moveLocalY(_LevelUpPrompt.gameObject, 8f, 0.5f).setDelay(0.3f).setLoopPingPong();
            }
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }


        DobbleInfo info = null;
        // The new badge shows only for activated cards flagged new. With no profile entry, the
        // badge stays off from the reset above.
        if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(characterProperty.id, out info))
        {
            if (characterProperty.isActivated && info.isNew)
            {
                _goNew.SetActive(true);
            }
            else
            {
                _goNew.SetActive(false);
            }
        }
    }

    public void InitPowerCard(DobblePowerProperty powerProperty)
    {
        _powerProperty = powerProperty;
        // Marks the tile as a power card for the click handlers.
        _isDobbleCard = false;

        _uiSelectFlag.alpha = 0;
        // For power cards, the select mark shows whether the power is equipped.
        _goSelectMark.SetActive(_powerProperty.isEquiped);
        _goNew.SetActive(false);

        _tfMessage.gameObject.SetActive(false);

        _imgDobbleCardIcon.gameObject.SetActive(false);
        _imgPowerCardIcon.gameObject.SetActive(true);
        // Moves the selection highlight to a fixed offset used for power cards.
        _uiSelectFlag.gameObject.transform.localPosition = new Vector3(0, -13, 0);
        _imgCardInBar.sprite = _spriteCardPower;

        Skill_ID_Level skill_ID_Level = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
        // Stored in a field rather than a local, because the click handlers later need its id and
        // isActivated.
        DobbleDataManager.instance.dobblePowerUpDictionary.TryGetValue(skill_ID_Level, out _skillProperty);

        _txtID.text = _skillProperty.name;
        _txtLevel.text = _skillProperty.level + "";
        _imgPowerCardIcon.sprite = _powerSpriteSet[_skillProperty.icon];
        // Power cards have two looks: locked ones are grayed and show their unlock arena, while
        // activated ones use normal colors and the level-up layout.
        if (!_skillProperty.isActivated)
        {

            _imgBgCard.material =  _imgPowerCardIcon.material = grayMaterial;
            _goLayoutLevelUp.SetActive(false);
            _goLayoutUnlock.SetActive(true);
            _txtArenaNum.text = LocalizationManager.Get("LOC_ARENA") + " " + powerProperty.unlockArenaNum;
        }
        else
        {
            _imgBgCard.material = _imgPowerCardIcon.material = null;
            _goLayoutLevelUp.SetActive(true);
            _goLayoutUnlock.SetActive(false);

        }

        // Same inventory search as for dobbles, but through power card templates, matching powerId
        // against the skill's characterID.
        InventoryItem inventoryItem = null;
        foreach (InventoryItem item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo powerCardTemplateInfo;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out powerCardTemplateInfo);
            if (powerCardTemplateInfo != null && powerCardTemplateInfo.powerId == _skillProperty.characterID)
            {
                inventoryItem = item;
                break;
            }
        }

        int currentCard = (inventoryItem == null ? 0 : inventoryItem.count);

        // 是否顯示普通升級
        if (_goLayoutLevelUp.activeSelf)
        {
            _levelBar.InitBar(currentCard, _skillProperty.levelUpCard);
        }

        // 是否顯示突破
        if (_skillProperty.level < 10)
        {
            _goDobbleLevel.SetActive(true);

            bool canLevelUp = currentCard >= _skillProperty.levelUpCard;
            _LevelUpPrompt.gameObject.SetActive(canLevelUp);

            if (canLevelUp)
            {
                _LevelUpPrompt.gameObject.transform.localPosition = new Vector3(_LevelUpPrompt.gameObject.transform.localPosition.x, -2.0f, _LevelUpPrompt.gameObject.transform.localPosition.z);
                LeanTween.moveLocalY(_LevelUpPrompt.gameObject, 8f, 0.5f).setDelay(0.3f).setLoopPingPong();
            }
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }

        PowerInfo info = null;
        // Same new-badge rule as for dobble cards, but using the skill's activation state.
        if (UserProfile.current.gameInfo.powerInfos.TryGetValue(powerProperty.id, out info))
        {
            if (_skillProperty.isActivated && info.isNew)
            {
                _goNew.SetActive(true);
            }
            else
            {
                _goNew.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Set by the Init methods; selects the dobble or power branch of each click handler.
    /// </summary>
    private bool _isDobbleCard;

    /// <summary>
    /// Assigned from outside and chooses which click handler runs. Any value other than Attacker or
    /// Defense only plays the sound and records the position.
    /// </summary>
    public UISceneCollection.EDobbleSettingType dobbleSettingType;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Ignores the click entirely while the collection scene blocks clicks.
        if (!(MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._isAvailableForClick))
        {
            return;
        }
        // Marks the scene's dobble panel unavailable before the handler runs.
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.isAvailable = false;

        AudioManager.Instance.PlaySFX("SFX_Button");

        switch (dobbleSettingType)
        {
            case UISceneCollection.EDobbleSettingType.Attacker:
                ClickAttackerDobbleSetting();
                break;
            case UISceneCollection.EDobbleSettingType.Defense:
                ClickDefenseDobbleSetting();
                break;
            default:
                break;
        }
        // Records this card's level block world position as the scene's gemStartPos, after the
        // handler has run.
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").gemStartPos = _goDobbleLevel.transform.position;


    }

    /// <summary>
    /// Opens the dobble detail dialog, tags the top screen, logs the move from the dobble
    /// collection to the dialog, then notifies OnCardClick.
    /// </summary>
    void ShowUIDialogDobbleCardInfo()
    {
        UIDialogDobbleCardInfo uiDialog = (UIDialogDobbleCardInfo)UIManager.instance.Open("UIDialogDobbleCardInfo");
        uiDialog.UpdateDobbleInfo(_dobbleProperty);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS;
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.COLLECTION_DOBBLE, AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        if (OnCardClick != null)
        {
            OnCardClick(_dobbleProperty);
        }
        // Viewing an activated card clears its new flag, saves the profile and hides the badge;
        // locked cards keep the flag.
        DobbleInfo info = null;
        if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(_dobbleProperty.id, out info) && _dobbleProperty.isActivated)
        {
            info.isNew = false;
            UserProfileManager.instance.Save();
            _goNew.SetActive(false);
        }
    }

    /// <summary>
    /// Used during the tutorial. Shows a loading screen and requests the tagged files, then polls
    /// once per frame until the request finishes. It then ends the request, hides the loading
    /// screen and opens the dialog.
    /// </summary>
    IEnumerator DelayShowUIDialogDobbleCardInfo()
    {
        LoadingManager.instance.message = LocalizationManager.Get("LOC_LOADING");
        LoadingManager.instance.ShowLoading();
        List<string> tags = new List<string> { "charactersmallicondisable" };
        IGetResourceFileResult asyncOperation = ResourceManager.instance.BeginGetResourceFilesWithTags(tags);

        while (!asyncOperation.finished)
        {
            yield return null;
        }

        ResourceManager.instance.EndGetResourceFiles(asyncOperation);
        LoadingManager.instance.HideLoading();
        ShowUIDialogDobbleCardInfo();
    }

    /// <summary>
    /// Click on Attacker's Dobble Setting
    /// </summary>
    void ClickAttackerDobbleSetting()
    {
        // Show Segment Card Information Page
        // Dobble Card -> UIDialogDobbleCardInfo
        if (_isDobbleCard)
        {
            // The dobble detail dialog is opened only once the files tagged
            // charactersmallicondisable are loaded.
            List<string> tags = new List<string> { "charactersmallicondisable" };
            if (!ResourceManager.instance.IsTagedFileLoaded(tags))
            {
                // Outside the tutorial, the download progress dialog fetches the files and this
                // click opens no detail dialog. Inside the tutorial, the coroutine waits for the
                // files and then opens it.
                if (!TutorialManager.instance.IsInTutorial)
                {
                    UIDialogDownloadProgress uiDialog2 = (UIDialogDownloadProgress)UIManager.instance.Open("UIDialogDownloadProgress");
                    uiDialog2.GetResourceFilesWithTags(tags);
                }
                else
                {
                    StartCoroutine(DelayShowUIDialogDobbleCardInfo());
                }
            }
            else
            {
                ShowUIDialogDobbleCardInfo();
            }
        }
        // Power Card -> UIDialogPowerCardInfo
        else
        {
            // Power cards open their detail dialog at once, with the same logging, callback and
            // new-flag steps as dobbles.
            UIDialogPowerCardInfo uiDialog = (UIDialogPowerCardInfo)UIManager.instance.Open("UIDialogPowerCardInfo");
            uiDialog.UpdatePowerInfo(_powerProperty);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS;
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.COLLECTION_POWER, AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            if (OnPowerCardClick != null)
            {
                OnPowerCardClick(_powerProperty);
            }
            PowerInfo info = null;
            if (UserProfile.current.gameInfo.powerInfos.TryGetValue(_powerProperty.id, out info) && _skillProperty.isActivated)
            {
                info.isNew = false;
                UserProfileManager.instance.Save();
                _goNew.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Click on Defense's Dobble Setting
    /// </summary>
    void ClickDefenseDobbleSetting()
    {
        // Setting Dobble
        // Dobble Card -> DobbleSkillProperty
        if (_isDobbleCard)
        {
            // Equips this dobble for defense by scanning all skill data for an entry whose
            // characterID contains Dobble and equals this card's id at its level. If none matches,
            // the equipped id is left as it was, yet the change event still fires.
            foreach (DobbleSkillProperty skillProperty in DobbleDataManager.instance.dobblePowerUpDictionary.Values)
            {
                if (skillProperty.characterID.Contains("Dobble") &&
                    skillProperty.characterID == _dobbleProperty.id && skillProperty.level == _dobbleProperty.level)
                {
                    EquipDefendDobbleController.instance.dobbleInBattleEquiped.dobbleID = skillProperty.characterID;
                }
            }

            EventDispatcher.Instance.DispatchEvent("DefenseDobbleSettingChange", 0);

            if (OnCardClick != null)
            {
                OnCardClick(_dobbleProperty);
            }
            DobbleInfo info = null;
            if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(_dobbleProperty.id, out info) && _dobbleProperty.isActivated)
            {
                info.isNew = false;
                UserProfileManager.instance.Save();
                _goNew.SetActive(false);
            }
        }
        // Power Card -> DobblePowerProperty
        else
        {
            // 沒有Dobble，返回
            if (string.IsNullOrEmpty(EquipDefendDobbleController.instance.dobbleInBattleEquiped.dobbleID))
            {
                // A power needs an equipped dobble first; otherwise only the hint is shown and the
                // method returns.
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_EQUIPDOBFIRST"), 1);
                return;
            }

            // Rejects a power whose skill id already sits in any slot of the equipped defense
            // dobble, so one power cannot fill two slots. The check runs only when a skill entry
            // with the same id and level exists.
            foreach (DobbleSkillProperty skillProperty in DobbleDataManager.instance.dobblePowerUpDictionary.Values)
            {
                if (skillProperty.id == _skillProperty.id && skillProperty.level == _skillProperty.level)
                {
                    foreach(var item in EquipDefendDobbleController.instance.dobbleInBattleEquiped.skillIdSlotDic)
                    {
                        if(item.Value == _skillProperty.id)
                        {
                            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("Please select diffirent power"), 1);
                            return;
                        }
                    }
                }
            }
            // This method writes no slot itself; it only announces the change and calls
            // OnPowerCardClick.
            EventDispatcher.Instance.DispatchEvent("DefenseDobbleSettingChange", 0);

            if (OnPowerCardClick != null)
            {
                OnPowerCardClick(_powerProperty);
            }
            PowerInfo info = null;
            if (UserProfile.current.gameInfo.powerInfos.TryGetValue(_powerProperty.id, out info) && _skillProperty.isActivated)
            {
                info.isNew = false;
                UserProfileManager.instance.Save();
                _goNew.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True sets full opacity and false hides the highlight.
    /// </summary>
    public void ShowSelectFlag(bool isShow = true)
    {
        _uiSelectFlag.alpha = isShow ? 1 : 0;
    }

    public void ShowSelectMark(bool isShow = true)
    {
        _goSelectMark.SetActive(isShow);
    }
}
