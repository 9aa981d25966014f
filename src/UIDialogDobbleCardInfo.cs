/*
 * Drives a Unity dialog that shows one dobble's details and lets the player level it up, unlock it
 * or equip it. UpdateDobbleInfo is the entry point and stores the property that later handlers
 * read. It then picks a layout: full info for an activated dobble, a linking layout for an
 * unlinked Nordadex dobble, or full info overlaid by the locked layout. Level-up runs as a
 * coroutine that spends gold locally, calls the server and opens a separate level-up dialog. That
 * dialog's completion callback re-shows this one and schedules a refresh. The collection scene is
 * hidden, resumed or made clickable again as the dialog opens, closes or is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Dobble.Net;
using Dobble;


/// <summary>
/// Modal card-info dialog in the collection group; its buttons are wired once in Awake, and every
/// refresh passes through UpdateDobbleInfo.
/// </summary>
public class UIDialogDobbleCardInfo : UIBase 
{
    private readonly string NOACTIVITE = "???";

	#region Field
    [SerializeField]
    UI.Image _bgDialog;
    [SerializeField]
    UI.Text _txtDobbleName;
    [SerializeField]
    UIControlDobbleStar _dobbleStar;
    [SerializeField]
    UI.Text _txtLevelInTitle;
    [SerializeField]
    UI.Button _btnClose;

    /// <summary>
    /// Message panel whose own Canvas has its sorting layer switched between "Tutorial", "Default"
    /// and "PVE" depending on which overlay is shown.
    /// </summary>
    [SerializeField]
    Transform _tfMessage;
    /// <summary>
    /// Level-up effect object, hidden at the start of every level-up click and shown again when the
    /// level-up dialog reports completion.
    /// </summary>
    [SerializeField]
    GameObject _goLevelUpVFX;

    #region Dobble
    [Header("Dobble:")]
    [SerializeField]
    UI.Image _imgDobble;
    [SerializeField]
    GameObject _dobbleContainer;
    [SerializeField]
    UIControlLevelUpBar _levelBar;
    [SerializeField]
    GameObject _goDobbleLevel;
    [SerializeField]
    UI.Text _txtLevel;
    [SerializeField]
    UI.Image _LevelUpPrompt;
    #endregion

    #region Desc
    [Header("Desc:")]
    [SerializeField]
    UI.Text _skillName;
    [SerializeField]
    UI.Text _skillDesc;
    [SerializeField]
    UI.Text _txtMatchPower;
    /// <summary>
    /// One text per skill parameter; each text's parent row is toggled, so this list must hold at
    /// least as many entries as the longest powerParameterNames array.
    /// </summary>
    [SerializeField]
    List<UI.Text> _listLevelUpSkillTxt;
    [SerializeField]
    UI.Image _imgListBG;
    /// <summary>
    /// Shown when the player holds enough cards; _btnLevelUpDisable takes its place otherwise, and
    /// both route to OnLevelUpClick.
    /// </summary>
    [SerializeField]
    UI.Button _btnLevelUp;
    [SerializeField]
    UI.Text _txtLevelUpCost;
    [SerializeField]
    UI.Text _txtLevelUp;

    /// <summary>
    /// DisableOn Dobble
    /// </summary>
    [SerializeField]
    UI.Button _btnLevelUpDisable;
    [SerializeField]
    UI.Text _txtLevelUpCostDisable;

    /// <summary>
    /// Shown only when the dobble is at the level cap of 10.
    /// </summary>
    [SerializeField]
    GameObject _btnLevelUpMax;

    [SerializeField]
    UI.Button _btnUnlock;
    [SerializeField]
    GameObject _goDisableUnlock;
    [SerializeField]
    UI.Text _txtDisableUnlock;
    [SerializeField]
    GameObject _goReward;
    [SerializeField]
    UI.Text _txtReward;

    /// <summary>
    /// Arrow images that bob up and down next to the attack power and the parameter list.
    /// </summary>
    [SerializeField]
    UI.Image _imgArrowForPower;
    [SerializeField]
    UI.Image _imgArrowForPara;
    #endregion

    #region Bottom
    [Header("Bottom:")]
    [SerializeField]
    UI.Button _btnEquip;
    [SerializeField]
    UI.Text _txtBtnEquip;

    [SerializeField] UI.Button _btnLinkNordadex;
    [SerializeField] GameObject _goNordadexReward;

    [SerializeField]
    UI.Button _btnPreview;
    #endregion

    /// <summary>
    /// The dobble shown now; set first thing in UpdateDobbleInfo and read by every button handler.
    /// </summary>
    DobbleCharacterProperty _currentDobbleProperty;
    /// <summary>
    /// Skill data for the shown level; UpdateLevelUpBtn does nothing while this is still null.
    /// </summary>
    DobbleSkillProperty _currentSkillProperty;
    /// <summary>
    /// Skill data for the next level, clamped to level 10, so at the cap it equals the current
    /// level's data.
    /// </summary>
    DobbleSkillProperty _nextSkillProperty;
    /// <summary>
    /// The single model instance parented under _dobbleContainer; destroyed before any replacement
    /// is created.
    /// </summary>
    GameObject _currDobbleCharacter;

    const string CHARACTER_SPRITE_SET = "CharacterSmallIcon";
    const string CHARACTER_SPRITE_SET_DISABLE = "CharacterSmallIconDisable";
    /// <summary>
    /// Loaded once in Awake; only the disabled set is indexed in the code shown, by icon name plus
    /// "_disable".
    /// </summary>
    SpriteSet _characterSpriteSet;
    SpriteSet _characterSpriteSetDisable;


    /// <summary>
    /// Whether the player holds enough cards for the next level; written only by UpdateLevelUpBtn
    /// and read by the Nordadex branch of UpdateDobbleInfo.
    /// </summary>
    bool isEnoughCard;
    /// <summary>
    /// Shows the dialog only while the UI manager's current group is COLLECTION and hides it for
    /// any other group.
    /// </summary>
    public override void OnDepthChanged()
    {
        base.OnDepthChanged ();
        if (MonoSingleton<UIManager>.instance.curGroup == EGroup.COLLECTION) 
        {
            Show();
        }
        else 
        {
            Hide();
        }
    }
	#endregion
	#region UI Event callback
	
	//--Method--
	private void Awake() 
    {
        // Both sprite sets are fetched through the resource manager once, before any refresh can
        // index them.
        _characterSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(CHARACTER_SPRITE_SET, true, true);
        _characterSpriteSetDisable = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(CHARACTER_SPRITE_SET_DISABLE, true, true);
        
        _btnClose.onClick.AddListener(OnCloseClick);
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);
        // The enabled and disabled level-up buttons share one handler, which rechecks cards and
        // gold itself and opens an error dialog when either is short.
        _btnLevelUpDisable.onClick.AddListener(OnLevelUpClick);
        _btnUnlock.onClick.AddListener(OnUnLockClick);
        _btnEquip.onClick.AddListener(OnEquipClick);
        _btnLinkNordadex.onClick.AddListener(OnClickLinkPlayReal);
        _btnPreview.onClick.AddListener (OnClickPreview);
    }
    /// <summary>
    /// Reloads the dobble config on each enable, so a dialog re-shown after a level-up sees the new
    /// level.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        MonoSingleton<DobbleDataManager>.instance.UpdateConfig();
        EventDispatcher.Instance.RegistEventListener("UnlockDialogVisible", OnUnlockDialogVisible);
        // On the first enable nothing is selected yet, so only the level-up button step runs, and
        // it returns early.
        if(_currentDobbleProperty != null)
        {
            // Fetches the property again by id after UpdateConfig instead of reusing the stored
            // one; the dictionary indexer throws if the id is missing.
            DobbleCharacterProperty charPro = MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[_currentDobbleProperty.id];
            StartCoroutine(DelayUpdateDobbleInfo(charPro));
        }
        // This runs before the deferred refresh, so it uses the skill data from the previous
        // display.
        UpdateLevelUpBtn();
    }

    /// <summary>
    /// Removing the listener here keeps unlock events from reaching a hidden dialog; collection
    /// cards become clickable again whenever this dialog is deactivated, including during a
    /// level-up.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.Instance.RemoveEventListener("UnlockDialogVisible", OnUnlockDialogVisible);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._isAvailableForClick = true;
    }
    /// <summary>
    /// The escape key is handled exactly like the close button.
    /// </summary>
    protected override void OnEscape()
    {
        OnCloseClick();
    }


    /// <summary>
    /// Sorting layer saved when the unlock dialog opens and restored when it closes; if a close
    /// event arrives without a prior open, the field's default of 0 is restored.
    /// </summary>
    int _canvasLayer;
    /// <summary>
    /// Reacts to the "UnlockDialogVisible" event, whose value must be a bool or the cast throws.
    /// </summary>
    private void OnUnlockDialogVisible(EventBase e)
    {
        var _isUnlockShow = (bool)e.eventValue;
        Canvas cav = GetComponent<Canvas>();
        // When the unlock dialog appears, the model and message are hidden and this canvas moves
        // to the "PVE" layer; the previous layer is saved first so it can be restored.
        if(_isUnlockShow)
        {
            _dobbleContainer.SetActive(false);
            _tfMessage.gameObject.SetActive(false);
            if(cav != null)
            {
                _canvasLayer = cav.sortingLayerID;
                cav.sortingLayerID = SortingLayer.NameToID("PVE");
            }
        }
        else
        {
            // The message panel is not re-enabled here; the refresh below decides whether it
            // shows.
            _dobbleContainer.SetActive(true);
            if (cav != null)
            {
                cav.sortingLayerID = _canvasLayer;
            }
            UpdateDobbleInfo(_currentDobbleProperty); // for update the currency(gold, gem) that might changed by UIDialogUnlocking.
        }
    }

    /// <summary>
    /// Waits for the end of two frames before refreshing, so the refresh runs after the frame in
    /// which the dialog was enabled has finished.
    /// </summary>
    IEnumerator DelayUpdateDobbleInfo(DobbleCharacterProperty characterProperty)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        UpdateDobbleInfo(characterProperty);
    }

    /// <summary>
    /// Gems granted by level-ups since the dialog opened; added up in OnLevelUpComplete and flown
    /// to the gem counter when the dialog closes.
    /// </summary>
    int _currentRewardGem;
    /// <summary>
    /// Set when a dobble is equipped for the first time, so that preview dialogs opened afterwards
    /// show their got-it button.
    /// </summary>
    bool _displayGotItBtn;

    /// <summary>
    /// Stores the property, then fills the header and chooses a layout. Activated dobbles get the
    /// full info. A non-activated Nordadex dobble with no linked account gets a link layout. Any
    /// other locked dobble gets the full info and then the locked layout, which overrides its
    /// buttons and model.
    /// </summary>
    public void UpdateDobbleInfo(DobbleCharacterProperty characterProperty)
    {
        _currentDobbleProperty = characterProperty;
        UpdateBaseInfo(characterProperty);
        if (characterProperty.isActivated)
        {
            UpdateMainInfo(characterProperty);
        }
        else
        {
            // Both conditions must hold: no linked Nordadex id yet and a dobble that belongs to
            // the Nordadex set; a Nordadex dobble on a linked account falls to the locked layout.
            if (!NordadexAccountDobbleUtility.HasLinkedNordadexId() && NordadexAccountDobbleUtility.IsNordadexDobble(characterProperty.id))
            {
                _tfMessage.gameObject.SetActive(true);
                _btnEquip.gameObject.SetActive(false);
                _btnLinkNordadex.gameObject.SetActive(true);
                _goReward.SetActive(false);
                // Assumes the message panel carries a Canvas; GetComponent returns null otherwise
                // and the next line throws.
                Canvas cav = _tfMessage.GetComponent<Canvas>();
                cav.sortingLayerID = SortingLayer.NameToID("Tutorial");

                #region Show information ui for com_nordadex_dobble_tutorial_09
                _txtDobbleName.text = LocalizationManager.Get(characterProperty.name);
                _imgDobble.gameObject.SetActive(false);
                _dobbleContainer.gameObject.SetActive(true);

                // Destroying the old model first keeps exactly one model inside the container
                // across refreshes.
                if (_currDobbleCharacter != null)
                {
                    Destroy(_currDobbleCharacter);
                }

                GameObject asset = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(characterProperty.artAsset, true, true);
                _currDobbleCharacter = Instantiate(asset);
                _currDobbleCharacter.transform.SetParent(_dobbleContainer.transform);
                _currDobbleCharacter.transform.localPosition = Vector3.zero;
                // Resets x and y scale to 1 while keeping the prefab's z sign; Mathf.Sign gives 1
                // for zero or positive values and -1 for negative, so a prefab z of -2 becomes -1.
                _currDobbleCharacter.transform.localScale = new Vector3(1, 1, Mathf.Sign(_currDobbleCharacter.transform.localScale.z));

                DobbleModelControl controller = _currDobbleCharacter.GetComponentInChildren<DobbleModelControl>();
                if (controller != null)
                {
                    controller.ChangeSortingLayer("BottomCard");
                } 
                #endregion

                //Info
                InventoryItem item = GetDobbleCardInventory(characterProperty.id);

                DobbleSkillProperty dobbleSkillProp = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
                // A dobble with no card item in the inventory counts as holding 0 cards.
                int currentCount = (item == null) ? 0 : item.count;

                _levelBar.InitBar(currentCount, dobbleSkillProp.levelUpCard);

                // Level 10 is the cap: below it the level bar is shown and the prompt appears once
                // held cards reach the requirement, for example 12 held against 10 needed.
                if (characterProperty.level < 10)
                {
                    _goDobbleLevel.SetActive(true);
                    _LevelUpPrompt.gameObject.SetActive(currentCount >= dobbleSkillProp.levelUpCard);
                }
                else
                {
                    _goDobbleLevel.SetActive(false);
                    _LevelUpPrompt.gameObject.SetActive(false);
                }

                _txtLevel.text = string.Empty + characterProperty.level;

                //get skill property
                _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
                // The next level is clamped to 10, so at the cap the current and next skill data
                // match and the attack-power difference below is 0.
                int nextLevel = (characterProperty.level < 10) ? characterProperty.level + 1 : 10;
                _nextSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, nextLevel);

                _btnEquip.interactable = true;
                if (characterProperty.level < 10)
                {
                    _btnLevelUpMax.SetActive(false);
                    // In this layout both level-up buttons are made non-interactable;
                    // UpdateLevelUpBtn then only chooses which of the two is visible.
                    _btnLevelUp.interactable = _btnLevelUpDisable.interactable = false;
                    UpdateLevelUpBtn();
                }
                else
                {
                    _goReward.SetActive(false);
                    _btnLevelUpMax.SetActive(true);
                    _btnLevelUp.interactable = _btnLevelUpDisable.interactable = false;
                }

                // Only the first entry of the equipped list is compared, so the button reads
                // "equipped" only when this dobble is that first entry.
                if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count > 0)
                {
                    DobbleInBattleSet equipedDobble = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
                    if (equipedDobble.dobbleID == characterProperty.id)
                    {
                        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
                        _btnEquip.interactable = false;
                    }
                    else
                    {
                        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
                    }
                }
                else
                {
                    _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
                }

                _skillName.text = LocalizationManager.Get(_currentSkillProperty.name);
                _skillDesc.text = LocalizationManager.Get(_currentSkillProperty.description);

                float difference = _nextSkillProperty.attackPower - _currentSkillProperty.attackPower;
                string resultTxt;
                if (difference > 0 && characterProperty.isActivated)
                {
                    string valueDeifferenceStr = string.Format("<color=#22AC50FF> + {0}</color>", difference);
                    resultTxt = _currentSkillProperty.attackPower.ToString() + valueDeifferenceStr;
                }
                else
                {
                    resultTxt = _currentSkillProperty.attackPower.ToString();
                }

                _txtMatchPower.text = resultTxt;

                foreach (var t in _listLevelUpSkillTxt)
                {
                    t.gameObject.transform.parent.gameObject.SetActive(false);
                    t.text = string.Empty;
                }

                // Each parameter name needs a matching entry in _listLevelUpSkillTxt; a longer
                // names array would make the index go out of range.
                for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
                {
                    _listLevelUpSkillTxt[i].gameObject.transform.parent.gameObject.SetActive(true);

                    // isEnoughCard holds what the UpdateLevelUpBtn call above left; at level 10
                    // that call is skipped, so the value from an earlier refresh is used.
                    if (isEnoughCard)
                    {
                        _listLevelUpSkillTxt[i].text = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
                    }
                    else
                    {
                        var dobbleRealPositionDesc = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
                        // Keeps only the text before the first '<', dropping any rich-text suffix.
                        // A '<' at index 0, or no '<' at all, leaves the string whole, so "Range
                        // 3<color>..." becomes "Range 3".
                        var positionOfDifferenceValue = dobbleRealPositionDesc.IndexOf('<');
                        if (positionOfDifferenceValue > 0)
                        {
                            dobbleRealPositionDesc = dobbleRealPositionDesc.Substring(0, positionOfDifferenceValue);
                        }
                        _listLevelUpSkillTxt[i].text = dobbleRealPositionDesc;
                    }
                    Debug.Log("===============" + _listLevelUpSkillTxt[i].preferredWidth);
                }

                // The background grows 75 units per parameter from a base of 100: 3 parameters
                // give 250, 2 give 175 and 1 gives 100.
                float height = 250 - (3 - _currentSkillProperty.powerParameterNames.Length) * 75;
                _imgListBG.rectTransform.sizeDelta = new Vector2(_imgListBG.rectTransform.sizeDelta.x, height);

                // Running tweens are cancelled before the positions are reset; otherwise each
                // refresh would stack another ping-pong tween on the same arrow.
                LeanTween.cancel(_imgArrowForPower.gameObject);
                LeanTween.cancel(_imgArrowForPara.gameObject);
                _imgArrowForPower.gameObject.transform.localPosition = new Vector3(_imgArrowForPower.gameObject.transform.localPosition.x, -5, _imgArrowForPower.gameObject.transform.localPosition.z);
                _imgArrowForPara.gameObject.transform.localPosition = new Vector3(_imgArrowForPara.gameObject.transform.localPosition.x, 69, _imgArrowForPara.gameObject.transform.localPosition.z);
                // Each arrow moves 10 units up and back, from -5 to 5 and from 69 to 79, taking
                // 0.5 seconds each way.
                LeanTween.moveLocalY(_imgArrowForPower.gameObject, 5, 0.5f).setLoopPingPong();
                LeanTween.moveLocalY(_imgArrowForPara.gameObject, 79, 0.5f).setLoopPingPong();
            }
            else
            {
                UpdateMainInfo(characterProperty);
                UpdateLockInfo(characterProperty);
            }
        }


    }


    /// <summary>
    /// Fills the parts that every layout shares: background sprite, star count for the current
    /// level's skill data and the level number in the title.
    /// </summary>
    void UpdateBaseInfo(DobbleCharacterProperty characterProperty)
    {
        //BG
        Sprite bgSprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(characterProperty.loadingBG, true, true);
        _bgDialog.sprite = bgSprite;

        DobbleSkillProperty dobbleSkillProp = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);

        _dobbleStar.SetStarNum(dobbleSkillProp.dobbleStar);
        _txtLevelInTitle.text = string.Empty + characterProperty.level.ToString();
    }

    /// <summary>
    /// Builds the full layout: spawns the model, fills the card bar and level, sets the level-up
    /// and equip buttons, shows attack power and skill parameters, and starts the arrow tweens.
    /// UpdateLockInfo may run afterwards and override parts of it.
    /// </summary>
    void UpdateMainInfo(DobbleCharacterProperty characterProperty)
    {
        _tfMessage.gameObject.SetActive(false);
        _btnEquip.gameObject.SetActive(true);
        _btnUnlock.gameObject.SetActive(false);

        _btnLinkNordadex.gameObject.SetActive (false);

        //Text
        _txtDobbleName.text = LocalizationManager.Get(characterProperty.name);
        _imgDobble.gameObject.SetActive(false);
        
        _dobbleContainer.gameObject.SetActive(true);

        _goDisableUnlock.SetActive(false);

        // add model
        _btnPreview.gameObject.transform.localPosition = new Vector3 (230f, _btnPreview.gameObject.transform.localPosition.y, 0);

        if (_currDobbleCharacter != null)
        {
            Destroy(_currDobbleCharacter);
        }
        GameObject asset = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(characterProperty.artAsset, true, true);
        _currDobbleCharacter = Instantiate(asset);
        _currDobbleCharacter.transform.SetParent(_dobbleContainer.transform);
        _currDobbleCharacter.transform.localPosition = Vector3.zero;
        _currDobbleCharacter.transform.localScale = new Vector3(1, 1, Mathf.Sign(_currDobbleCharacter.transform.localScale.z));

        
        DobbleModelControl controller = _currDobbleCharacter.GetComponentInChildren<DobbleModelControl>();
        if (controller != null)
        {
            controller.ChangeSortingLayer("BottomCard");
        }



        //Info
        InventoryItem item = GetDobbleCardInventory(characterProperty.id);

        DobbleSkillProperty dobbleSkillProp = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
        int currentCount = (item == null) ? 0 : item.count;

        _levelBar.InitBar(currentCount, dobbleSkillProp.levelUpCard);

        if (characterProperty.level < 10)
        {
            _goDobbleLevel.SetActive(true);
            bool isShow = (currentCount >= dobbleSkillProp.levelUpCard);
            _LevelUpPrompt.gameObject.SetActive(isShow);

            // The prompt is reset to y = -2 and then bobs up to 8 after a 0.3-second delay;
            // cancelling first keeps tweens from piling up over repeated refreshes.
            if(isShow)
            {
                LeanTween.cancel(_LevelUpPrompt.gameObject);
                _LevelUpPrompt.gameObject.transform.localPosition = 
                    new Vector3(_LevelUpPrompt.gameObject.transform.localPosition.x, -2, _LevelUpPrompt.gameObject.transform.localPosition.z);
                LeanTween.moveLocalY(_LevelUpPrompt.gameObject, 8, 0.5f).setDelay(0.3f).setLoopPingPong();
            }
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }

        _txtLevel.text = string.Empty + characterProperty.level;

        //get skill property
        _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
        int nextLevel = (characterProperty.level < 10) ? characterProperty.level + 1 : 10;
        _nextSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, nextLevel);

        //default
        _btnEquip.interactable = true;
        bool isShowMax;
        if (characterProperty.level < 10)
        {
            _btnLevelUpMax.SetActive(false);
            // Chained assignment: both level-up buttons become interactable below the cap, and
            // UpdateLevelUpBtn then shows only one of them.
            _btnLevelUp.interactable = _btnLevelUpDisable.interactable = isShowMax = true;
            UpdateLevelUpBtn();
        }
        else
        {
            // At the cap the reward and level-up buttons give way to the max marker;
            // UpdateLevelUpBtn is not called, so the cost texts keep their old values.
            _goReward.SetActive(false);
            _btnLevelUpMax.SetActive(true);
            _btnLevelUp.interactable = _btnLevelUpDisable.interactable = isShowMax = false;

        }



        if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count > 0)
        {
            DobbleInBattleSet equipedDobble = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
            if (equipedDobble.dobbleID == characterProperty.id)
            {
                _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
                _btnEquip.interactable = false;
            }
            else
            {
                _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
            }
        }
        else
        {
            _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
        }
        
        _skillName.text = LocalizationManager.Get(_currentSkillProperty.name);
        _skillDesc.text = LocalizationManager.Get(_currentSkillProperty.description);


        //Add arrow info
        float difference = _nextSkillProperty.attackPower - _currentSkillProperty.attackPower;
        string valueDeifferenceStr;
        string resultTxt;
        if (difference > 0 && characterProperty.isActivated)
        {
            valueDeifferenceStr = string.Format("<color=#22AC50FF> + {0}</color>", difference);
            resultTxt = _currentSkillProperty.attackPower.ToString() + valueDeifferenceStr;
            _imgArrowForPower.gameObject.SetActive(true);
        }
        else
        {
            resultTxt = _currentSkillProperty.attackPower.ToString();
            _imgArrowForPower.gameObject.SetActive(false);
        }
        
        _txtMatchPower.text = resultTxt;

        foreach (var t in _listLevelUpSkillTxt)
        {
            t.gameObject.transform.parent.gameObject.SetActive(false);
            t.text = string.Empty;
        }

        //HARDCODE ZONE-BEGIN
        bool isHasDifferenceValue = false;
        //HARDCODE ZONE-END

        for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
        {
            _listLevelUpSkillTxt[i].gameObject.transform.parent.gameObject.SetActive(true);

            //HARDCODE ZONE-BEGIN
            var dobbleRealPositionDesc = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            var positionOfDifferenceValue = dobbleRealPositionDesc.IndexOf('<');
            if (positionOfDifferenceValue > 0)
            {
                isHasDifferenceValue = true;
                //use to remove difference-value in the string if need
                dobbleRealPositionDesc = dobbleRealPositionDesc.Substring(0, positionOfDifferenceValue);
            }
            //HARDCODE ZONE-END

            if (characterProperty.isActivated)
            {
                // Activated dobbles show the full localized text, including any rich-text suffix
                // that was cut off above.
                _listLevelUpSkillTxt[i].text = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            }
            else
            {
                //HARDCODE ZONE-BEGIN
                _listLevelUpSkillTxt[i].text = dobbleRealPositionDesc; //ONLY SHOW DOBBLE REAL POSITION BECAUSE THIS INFO IS SYNCED ON SERVER NOT USE THIS REAL TIME CALCULATE
                //HARDCODE ZONE-END
            }

        }

        // Same height rule as the Nordadex layout, giving 100, 175 or 250 for one, two or three
        // parameters.
        float height = 250 - (3 - _currentSkillProperty.powerParameterNames.Length) * 75;
        _imgListBG.rectTransform.sizeDelta = new Vector2(_imgListBG.rectTransform.sizeDelta.x, height);//height = NumOfParameter * 75 + 25

        // The parameter arrow appears only for an activated dobble whose parameter text held a
        // marked suffix.
        if (characterProperty.isActivated)
        {
            _imgArrowForPara.gameObject.SetActive(isHasDifferenceValue);
        }
        else
        {
            _imgArrowForPara.gameObject.SetActive(false);
        }

        LeanTween.cancel(_imgArrowForPower.gameObject);
        LeanTween.cancel(_imgArrowForPara.gameObject);
        _imgArrowForPower.gameObject.transform.localPosition = new Vector3(_imgArrowForPower.gameObject.transform.localPosition.x, -5, _imgArrowForPower.gameObject.transform.localPosition.z);
        _imgArrowForPara.gameObject.transform.localPosition = new Vector3(_imgArrowForPara.gameObject.transform.localPosition.x, 69, _imgArrowForPara.gameObject.transform.localPosition.z);
        LeanTween.moveLocalY(_imgArrowForPower.gameObject, 5, 0.5f).setLoopPingPong();
        LeanTween.moveLocalY(_imgArrowForPara.gameObject, 79, 0.5f).setLoopPingPong();
    }

    /// <summary>
    /// Overrides the full layout for a locked dobble: the greyed icon replaces the model, all
    /// level-up and equip controls are hidden or disabled, and unlock depends on the player's
    /// arena.
    /// </summary>
    void UpdateLockInfo(DobbleCharacterProperty characterProperty)
    {
        _tfMessage.gameObject.SetActive(false);
        _btnLinkNordadex.gameObject.SetActive(false);
        _btnEquip.gameObject.SetActive(false);
        _btnPreview.gameObject.transform.localPosition = new Vector3(0, _btnPreview.gameObject.transform.localPosition.y, 0);

        _txtDobbleName.text = LocalizationManager.Get(characterProperty.name);

        // The disabled sprite set is indexed by the icon name with "_disable" appended, so that
        // key must exist in the set.
        _imgDobble.sprite = _characterSpriteSetDisable[characterProperty.icon + "_disable"];
        _imgDobble.gameObject.SetActive(true);
        _dobbleContainer.gameObject.SetActive(false);

        InventoryItem item = GetDobbleCardInventory(characterProperty.id);

        DobbleSkillProperty dobbleSkillProp = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
        int currentCount = (item == null) ? 0 : item.count;
        _levelBar.InitBar(currentCount, dobbleSkillProp.levelUpCard);
        _txtLevel.text = string.Empty + characterProperty.level;
        _btnLevelUp.gameObject.SetActive(false);
        _btnLevelUpDisable.gameObject.SetActive(false);
        _goReward.SetActive(false);
        _btnLevelUp.interactable = _btnLevelUpDisable.interactable = _btnEquip.interactable = false;

        // The arena comes from the player's duel points. The unlock button appears once the arena
        // reaches the dobble's unlock arena, for example arena 3 against a requirement of 3. Arena
        // 2 instead shows the formatted "unlock at arena" message.
        int arena = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
        if (arena >= characterProperty.unlockArenaNum)
        {
            _btnUnlock.gameObject.SetActive(true);
            _goDisableUnlock.SetActive(false);
        }
        else
        {
            _btnUnlock.gameObject.SetActive(false);
            _goDisableUnlock.SetActive(true);
            _txtDisableUnlock.text = String.Format(LocalizationManager.Get("LOC_DOBBLE_PROFILE_UNLOCK_ARENA_MSG"), characterProperty.unlockArenaNum);
        }
        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
    }



    /// <summary>
    /// Chooses between the enabled and disabled level-up button by card count, fills the gold cost
    /// and reward texts, and marks the cost red when gold is short. The gold check only colors the
    /// text; OnLevelUpClick checks gold again before spending.
    /// </summary>
    void UpdateLevelUpBtn()
    {
        // Stays null until the first refresh, which is why OnEnable can call this safely on a
        // fresh dialog.
        if (_currentSkillProperty == null) return;

        string goldCostString = _currentSkillProperty.levelUpGold.ToString();
        _txtLevelUpCost.text = _txtLevelUpCostDisable.text = goldCostString;
        _txtReward.text = "+" + _currentSkillProperty.levelUpReward.ToString();
        _goReward.SetActive(true);
        // Hides the unlock controls because the level-up controls take their place.
        _btnUnlock.gameObject.SetActive(false);
        _goDisableUnlock.SetActive(false);

        InventoryItem item = GetDobbleCardInventory(_currentDobbleProperty.id);


        // Having no card item at all counts as not enough cards.
        if (item != null && item.count >= _currentSkillProperty.levelUpCard)
        {
            isEnoughCard = true;
            _btnLevelUp.gameObject.SetActive(true);
            _btnLevelUpDisable.gameObject.SetActive(false);
            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                _txtLevelUpCost.color = Color.white;
            }
            else
            {
                _txtLevelUpCost.color = Color.red;
            }
        }
        else
        {
            isEnoughCard = false;
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Checks the level cap, the card count and the gold, in that order; only when all pass does it
    /// start the level-up coroutine. Otherwise it shows a hint or an error dialog naming the
    /// shortfall.
    /// </summary>
    void OnLevelUpClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
        _goLevelUpVFX.SetActive(false);
        // The cap is read from the skill data's level, so level 10 stops here with a hint before
        // any inventory or gold check.
        if (_currentSkillProperty.level == 10)
        {
            //info player dobble Max level
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_DOBMAX"), 1);
            return;
        }

        InventoryItem item = GetDobbleCardInventory(_currentDobbleProperty.id);

        if (item != null && item.count >= _currentSkillProperty.levelUpCard)
        {

            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                Debug.Log("Available for LevelUp");
                StartCoroutine(DobbleLevelUp(_currentDobbleProperty.id));

                // Detaching the handler from the enabled button stops it from starting a second
                // request; it is attached again on failure and when the level-up dialog completes.
                _btnLevelUp.onClick.RemoveListener(OnLevelUpClick);

                // Tutorial step 1008 is marked complete and synced the first time a level-up goes
                // through.
                if (!TutorialProgressRecorder.IsTutorialCompleted(1008))
                {
                    TutorialProgressRecorder.UpdateProgress(1008, true);
                    TutorialProgressRecorder.SyncProgress();
                }

                //---GA-Ecommerce Logging---
                string transactionID = "levelup_dobble_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;

                MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.LEVEL_UP,
                    AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, null, "gold", false, "gold", "softcurrency",
                    (float)_currentSkillProperty.levelUpGold, transactionID, string.Empty);
                //--------------------------
            }
            else
            {
                // The Open result is cast with "as", so InitUI needs the opened component to be a
                // DialogLevelUpError.
                DialogLevelUpError dobbleLevelUpError = MonoSingleton<UIManager>.instance.Open("DialogLevelUpError") as DialogLevelUpError;
                dobbleLevelUpError.InitUI(DialogLevelUpError.BuyErrorType.GoldNotEnough, _currentSkillProperty.levelUpGold, string.Empty);

            }
        }
        else
        {
            DialogLevelUpError dobbleLevelUpError = MonoSingleton<UIManager>.instance.Open("DialogLevelUpError") as DialogLevelUpError;
            dobbleLevelUpError.InitUI(DialogLevelUpError.BuyErrorType.DobbleNotEnough, _currentSkillProperty.levelUpCard, _currentDobbleProperty.name);
        }
    }

    /// <summary>
    /// Spends the gold locally and saves before the server call, then either refunds on error or
    /// applies the server's items and inventory on success. After success it opens the level-up
    /// dialog and logs analytics. _currentSkillProperty still describes the level that was just
    /// paid for throughout.
    /// </summary>
    IEnumerator DobbleLevelUp(string dobbleId)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        UserProfileManager.instance.gold -= _currentSkillProperty.levelUpGold;
        UserProfileManager.instance.Save();

        DobbleLevelUpParameter param = new DobbleLevelUpParameter();
        param.dobbleId = dobbleId;
        var result = MonoSingleton<NetworkManager>.instance.SendMessage<IDobbleLevelUpAPI, DobbleLevelUpParameter, DobbleLevelUpResult>(param);

        // Yielding on the result coroutine suspends this method until the network request
        // finishes.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>power level up failed!</color>"));
            // The refund mirrors the earlier deduction and is saved, and the handler detached in
            // OnLevelUpClick is attached again so the player can retry.
            UserProfileManager.instance.gold += _currentSkillProperty.levelUpGold;
            UserProfileManager.instance.Save();
            _btnLevelUp.onClick.AddListener(OnLevelUpClick);
            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>power level up success</color>"));
            // Daily Mission
            List<string> dailyMissionNotifyMsg = new List<string>();
            MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.dobble_level_up_x_time, DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionNotifyMsg);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionNotifyMsg);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();

            DobbleInfo info = null;
            // The local level is raised by one without waiting for a config reload; the code below
            // reads info.level, so the dobble must have an entry in dobbleInfos.
            if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(dobbleId, out info))
            {
                info.level++;
            }

            UserProfileManager.instance.UpdateItems(result.result.items);
            UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
            UserProfileManager.instance.Save();

            MonoSingleton<LoadingManager>.instance.HideLoading();
            // Opening the level-up dialog hides this one; the refresh happens later in
            // OnLevelUpComplete.
            OnLevelUpSuccess();

            MonoSingleton<AnalyticsLogger>.instance.headerProperties.UpdateEvent(ETrackEvent.AddGoldSpent, _currentSkillProperty.levelUpGold);
            MonoSingleton<AnalyticsLogger>.instance.StartCoroutine(MonoSingleton<AnalyticsLogger>.instance.StartSyncLtdHeader());

            var para = new AnalyticsLogger.ItemUpgradeLog();

            string upgradeID = dobbleId + "_upgradeLevel" + info.level;
            List<DobbleCharacterProperty> upgradeDobbles = new List<DobbleCharacterProperty>();
            foreach (var item in MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary)
            {
                // Other Dobble
                if (item.Value.id != dobbleId && item.Value.isShowInCollection)
                {
                    InventoryItem inventory = GetDobbleCardInventory(item.Value.id);
                    DobbleSkillProperty skillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(item.Value.powerUpID, item.Value.level);

                    int currentCount = (inventory == null) ? 0 : inventory.count;
                    int goldNum = UserProfile.current.gameInfo.gold;
                    // Another dobble counts as upgradable when its cards meet its requirement and
                    // the gold held before this spend covers its cost. For example, 300 gold left
                    // plus 200 just spent gives 500, which is compared against that dobble's cost.
                    if (currentCount >= skillProperty.levelUpCard && (goldNum + _currentSkillProperty.levelUpGold) >= skillProperty.levelUpGold)
                    {
                        upgradeID += "_" + item.Value.id;
                        upgradeDobbles.Add(item.Value);
                    }
                }
            }

            para.UpgradeId = upgradeID;
            para.ItemId = dobbleId;
            para.ItemType = "dobble";
            para.ItemLevelNext = info.level;
            para.UpgradeRequirementCards = _currentSkillProperty.levelUpCard;
            para.UpgradeRequirementGold = _currentSkillProperty.levelUpGold;
            var curCardInventory = GetDobbleCardInventory(dobbleId);
            // Cards before the upgrade are rebuilt by adding back the cards just consumed; with no
            // card item left, only the consumed amount is reported.
            para.AvailableCards = (curCardInventory == null) ? _currentSkillProperty.levelUpCard : curCardInventory.count + _currentSkillProperty.levelUpCard;
            para.AvailableGold = (UserProfile.current.gameInfo.gold + _currentSkillProperty.levelUpGold);
            para.ActionOnItem = "upgrade";
            MonoSingleton<AnalyticsLogger>.instance.LogUpgradeItem(para);

            // Logs one "upgradable" entry per other dobble found above, all sharing the same
            // upgrade ID.
            for (int i = 0; i < upgradeDobbles.Count; i++)
            {
                var para2 = new AnalyticsLogger.ItemUpgradeLog();
                para2.UpgradeId = upgradeID;
                para2.ItemId = upgradeDobbles[i].id;
                para2.ItemType = "dobble";
                para2.ItemLevelNext = upgradeDobbles[i].level;
                var dobbleSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(upgradeDobbles[i].powerUpID, upgradeDobbles[i].level);
                para2.UpgradeRequirementCards = dobbleSkillProperty.levelUpCard;
                para2.UpgradeRequirementGold = dobbleSkillProperty.levelUpGold;
                var cardInventory = GetDobbleCardInventory(upgradeDobbles[i].id);
                // These dobbles passed a card check above, but a dobble with no card item could
                // still pass when its requirement is 0, and this line would then throw.
                para2.AvailableCards = cardInventory.count;
                para2.AvailableGold = UserProfile.current.gameInfo.gold + _currentSkillProperty.levelUpGold;
                para2.ActionOnItem = "upgradable";
                MonoSingleton<AnalyticsLogger>.instance.LogUpgradeItem(para2);
            }

        }
    }

    /// <summary>
    /// Hands this dobble's data to the level-up dialog and subscribes to its completion callback.
    /// It then hides the collection scene and this dialog, which runs OnDisable.
    /// </summary>
    void OnLevelUpSuccess()
    {
        UIDialogDobbleLevelUp levelUpDobbleForm = (UIDialogDobbleLevelUp)MonoSingleton<UIManager>.instance.Open("UIDialogDobbleLevelUp");
        levelUpDobbleForm.OnLevelUpComplete += OnLevelUpComplete;
        levelUpDobbleForm.SetDobbleData(_currentDobbleProperty, _currentSkillProperty, _imgDobble.sprite, _currentDobbleProperty.artAsset);

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").gameObject.SetActive(false);
        gameObject.SetActive(false);

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DOBBLE_UPGRADE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            fromScreen: AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
            toScreen: AnalyticsLogger.EScreenType.DIALOG_DOBBLE_UPGRADE,
            navAction: AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    /// <summary>
    /// Adds the rewarded gems to the pending total and shows the gem counter minus that total; for
    /// example 500 gems with 20 pending reads 480. The remainder is flown in by FlyRewardGem when
    /// the dialog closes.
    /// </summary>
    void OnLevelUpComplete(int rewardGem)
    {
        _currentRewardGem += rewardGem;
        MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo")._txtGem.text = string.Format("{0:n0}", (UserProfile.current.gameInfo.gem - _currentRewardGem));

        // Re-activating runs OnEnable, which reloads the config and schedules its own two-frame
        // refresh alongside the one-frame refresh started below.
        gameObject.SetActive(true);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").gameObject.SetActive(true);

        // Attaches the handler that OnLevelUpClick detached, so the next level-up can start.
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);

        StartCoroutine(DelayUpdateDobbleInfo());
        MonoSingleton<DobbleDataManager>.instance.UpdateConfig();
        // The collection's card list and footer are rebuilt so they show the new level.
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.GenerateDobbleCards(UISceneCollection.EDobbleSettingType.Attacker, true);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.InitDobbleAndPower();
        _goLevelUpVFX.SetActive(true);
    }

    /// <summary>
    /// A single end-of-frame wait, then a refresh of the stored dobble; it is used after a
    /// level-up, unlike the two-frame overload that takes a property.
    /// </summary>
    IEnumerator DelayUpdateDobbleInfo()
    {
        yield return new WaitForEndOfFrame();
        UpdateDobbleInfo(_currentDobbleProperty);
    }



    /// <summary>
    /// Opens the shop when it is not already open, passes it this dialog's object and hides this
    /// dialog while the shop is up. If the shop is already open, the top dialog is closed instead.
    /// </summary>
    void OnUnLockClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
        if(!MonoSingleton<UIManager>.instance.IsOpen("UISceneShop"))
        {
            UISceneShop sceneShop = MonoSingleton<UIManager>.instance.Open("UISceneShop") as UISceneShop;
            sceneShop._isFromDialogCardInfo = true;
            var uiInfo = MonoSingleton<UIManager>.instance.GetUIComponent<Transform>("UIDialogDobbleCardInfo").gameObject;
            sceneShop._dobbleCardInfo = uiInfo;

            var analyticsService = MonoSingleton<AnalyticsLogger>.instance;
            var fromScreen = AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS;
            // The analytics button label doubles as a flag the tutorial uses to detect a dobble
            // purchase.
            var buttonInfo = "unlock dobble"; //this flag used on tutorial to check purchase dobble
            analyticsService.LogScreen(fromScreen, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            analyticsService.LogShopStartEvent(analyticsService.GetSessionId("ShopStart"), fromScreen.ToString(), buttonInfo);

            if(uiInfo != null)
            {
                uiInfo.SetActive(false);
            }
        }
        else
        {
            MonoSingleton<UIManager>.instance.CloseTop();

            var analyticsService = MonoSingleton<AnalyticsLogger>.instance;
            analyticsService.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        }


    }


    /// <summary>
    /// Makes this dobble the only equipped character. It then flags only the matching power-up at
    /// this dobble's level and rebuilds the equipped list, then saves and refreshes the collection.
    /// A first-time equip opens the preview before the dialog closes.
    /// </summary>
    void OnEquipClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
        if (!TutorialProgressRecorder.IsTutorialCompleted(1005))
        {
            TutorialProgressRecorder.UpdateProgress(1005, true);
            TutorialProgressRecorder.SyncProgress();
        }

        foreach (var v in MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.Values)
        {
            v.isEquiped = (v.id == _currentDobbleProperty.id) ? true : false;
        }

        // Only power-ups whose character ID contains "Dobble" are touched; all others keep their
        // equipped flag.
        foreach (var value in MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.Values)
        {
            if (value.characterID.Contains("Dobble"))
            {
                if (value.characterID == _currentDobbleProperty.id && value.level == _currentDobbleProperty.level)
                {
                    value.isEquiped = true;
                }
                else
                {
                    value.isEquiped = false;
                }
            }
        }

        // The equipped list is rebuilt from the flags set above, so those loops must run first.
        MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped = MonoSingleton<DobbleDataManager>.instance.GetEquiped();

        MonoSingleton<DobbleInBattle>.instance.SaveEquip();

        UserProfileManager.instance.Save();

        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.InitDobbleAndPower();

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.ChangeSelectCard();

        DobbleInfo info = null;
        if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(_currentDobbleProperty.id, out info))
        {
            if(!info.isEquipedOnce)
            {
                info.isEquipedOnce = true;
                // Set before OpenPreview so the preview opened right after shows its got-it
                // button.
                _displayGotItBtn = true;

                // The first equip of "Dobble_1" skips the preview; any other dobble's first equip
                // opens it without a quit button.
                if (info.id != "Dobble_1")
                {
                    UIDialogPreview dialog = OpenPreview();
                    dialog.HideQuitBtn();
                }
            }
        }

        OnCloseClick();
    }

    /// <summary>
    /// Scans every inventory item, maps it through the card template table and returns the first
    /// item whose template points at the given dobble. Items with no template are skipped, and null
    /// is returned when nothing matches.
    /// </summary>
    InventoryItem GetDobbleCardInventory(string dobbleId)
    {
        InventoryItem result = null;
        foreach (InventoryItem item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            DobbleCardTemplateInfo info;
            GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(item.id, out info);

            if (info != null && info.dobbleId == dobbleId)
            {
                result = item; break;
            }
        }

        return result;
    }

    /// <summary>
    /// Resumes the collection scene, flies any pending reward gems, makes the collection clickable
    /// again and logs the screen change. Closing through the UI manager comes last.
    /// </summary>
    public void OnCloseClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1.0f, false);

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").Resume();
        if (_currentRewardGem > 0)
        {
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").FlyRewardGem(_currentRewardGem);
        }
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._isAvailableForClick = true;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.isAvailable = true;

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.COLLECTION_DOBBLE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            fromScreen: AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
            toScreen: AnalyticsLogger.EScreenType.COLLECTION_DOBBLE,
            navAction: AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        MonoSingleton<UIManager>.instance.Close(this);
    }


    /// <summary>
    /// Starts Nordadex account linking from this screen; an already linked account only logs and
    /// returns.
    /// </summary>
    void OnClickLinkPlayReal()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
        if (NordadexAccountDobbleUtility.HasLinkedNordadexId())
        {
            Debugger.Log("Has linked");
            return;
        }

        MonoSingleton<LinkAccountManager>.instance.from = AnalyticsLogger.ESocialNetworkConnectFrom.DOBBLE_INFORMATION_SCREEN;
        MonoSingleton<LinkAccountManager>.instance.LinkPlayRealAccount();

    }

    void OnClickPreview()
    {
        OpenPreview();
    }

    /// <summary>
    /// Plays the preview for the stored dobble, shows the got-it button after a first equip and
    /// logs the navigation. The dialog is returned so callers can adjust it.
    /// </summary>
    UIDialogPreview OpenPreview()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);

        // For "Dobble_9" the message canvas is lowered to "Default" while the preview is open;
        // ResetMessageLayer puts it back on "Tutorial".
        if (_currentDobbleProperty.id == "Dobble_9")
        {
            Canvas cav = _tfMessage.GetComponent<Canvas>();
            cav.sortingLayerID = SortingLayer.NameToID("Default");
        }

        // The ID is split on '_' and the second part is read, so the ID must contain at least one
        // '_' or indexing throws.
        string[] prefixes = _currentDobbleProperty.id.Split('_');
        string dobbleNumber = prefixes[1];

        UIDialogPreview dialogPreview = ((UIDialogPreview)MonoSingleton<UIManager>.instance.Open("UIDialogPreview"));
        dialogPreview.PlayPreviewAnimation(_currentDobbleProperty, this, UIDialogPreview.PreviewOpenBy.ProfilePreviewBtn);

        if(_displayGotItBtn)
        {
            dialogPreview.DisplayGotItBtn();
        }

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            fromScreen: AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
            toScreen: AnalyticsLogger.EScreenType.DIALOG_DOBBLE_PREVIEW,
            navAction: AnalyticsLogger.ENavActionType.CLICK_BUTTON);

        return dialogPreview;
    }

    /// <summary>
    /// Restores the "Tutorial" sorting layer on the message canvas for "Dobble_9"; any other dobble
    /// is left unchanged.
    /// </summary>
    public void ResetMessageLayer() {
        if (_currentDobbleProperty.id == "Dobble_9")
        {
            Canvas cav = _tfMessage.GetComponent<Canvas>();
            cav.sortingLayerID = SortingLayer.NameToID("Tutorial");
        }
    }


	#endregion
    #region OnDestroy
    /// <summary>
    /// On destruction, releases assets no longer referenced and then forces a garbage collection.
    /// </summary>
    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    #endregion
}
