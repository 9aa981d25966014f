/*
 * Shows the detail dialog for one power card in the collection screen and drives its level-up,
 * unlock and equip actions. UpdatePowerInfo is the entry point. It stores the power and its
 * level-specific skill data in fields that the button handlers and UpdateLevelUpBtn then read, so
 * it must run before any of them act. A level-up takes gold locally, calls the server in a
 * coroutine and returns the gold on failure. On success it hides this dialog behind a level-up
 * dialog, whose completion callback reopens this one and refreshes it one frame later. Gems earned
 * through that callback add up and fly into the collection scene only when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dobble.Net;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogPowerCardInfo : UIBase
{
    [SerializeField] Image _bgDialog;
    [SerializeField] Text _txtPowerNameInTitle;
    [SerializeField] Text _txtLevelInTitle;
    [SerializeField] Button _btnClose;

    [Header("Power:"), SerializeField] Image _imgPower;
    [SerializeField] private UIControlLevelUpBar _levelBar;
    [SerializeField] private GameObject _goDobbleLevel;
    [SerializeField] private Text _txtLevel;
    [SerializeField] private Image _LevelUpPrompt;

    [SerializeField, Header("LevelUp:")] Button _btnLevelUp;
    [SerializeField] Text _txtLevelUpCost;
    [SerializeField] Button _btnLevelUpDisable;
    [SerializeField] Text _txtLevelUpCostDisable;
    [SerializeField] GameObject _btnLevelUpMax;
    [SerializeField] Button _btnUnlock;
    [SerializeField] GameObject _goDisableUnlock;
    [SerializeField] Text _txtDisableUnlock;
    [SerializeField] GameObject _goReward;
    [SerializeField] Text _txtReward;

    [Header("Content:"), SerializeField] Text _txtPowerName;
    [SerializeField] Text _skillDesc;
    [SerializeField] List<Text> _listLevelUpTxt;

    [Header("Equip:"), SerializeField] Button _btnEquip;
    [SerializeField] Text _txtBtnEquip;
    public DobbleSkillSet _currentSkillSet;
    /// <summary>
    /// The power being shown. UpdateLevelUpBtn reads its unlock arena, DelayUpdatePowerInfo passes
    /// it back to UpdatePowerInfo, and OnLevelUpSuccess hands it to the level-up dialog.
    /// </summary>
    DobblePowerProperty _currentPowerProperty;
    /// <summary>
    /// Skill data for the power at its current level, looked up in UpdatePowerInfo. It stays null
    /// until the first UpdatePowerInfo call, which is why UpdateLevelUpBtn returns early on null.
    /// </summary>
    DobbleSkillProperty _currentSkillProperty;
    SpriteSet _powerSpriteSet;
    /// <summary>
    /// Written only by UpdateLevelUpBtn and read by UpdatePowerInfo, where false makes each
    /// parameter line drop everything from its first '&lt;' on.
    /// </summary>
    bool isEnoughCard = false;
    /// <summary>
    /// Running total of gems granted by completed level-ups. The top bar shows the gem count minus
    /// this total until OnCloseClick flies the gems in.
    /// </summary>
    private int _currentRewardGem;

    readonly string NOACTIVITE = "???";

    void Awake()
    {
        // Loaded once. UpdatePowerInfo indexes it by the skill's icon to get the power image.
        _powerSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("PowerIcon");

        _btnClose.onClick.AddListener(OnCloseClick);
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);
        // The disabled-looking level-up button uses the same handler, so a press on it still
        // reaches OnLevelUpClick and opens the matching not-enough error dialog.
        _btnLevelUpDisable.onClick.AddListener(OnLevelUpClick);
        _btnUnlock.onClick.AddListener(OnUnLockClick);
        _btnEquip.onClick.AddListener(OnEquipClick);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Refreshes the level-up buttons each time the dialog shows. Before the first
        // UpdatePowerInfo, the null check in UpdateLevelUpBtn makes this do nothing.
        UpdateLevelUpBtn();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Lets the collection scene take clicks again whenever this dialog is disabled, including
        // when OnLevelUpSuccess hides it with SetActive(false).
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._isAvailableForClick = true;
    }

    protected override void OnEscape()
    {
        // Escape closes only when the close button is both visible and clickable, so it follows
        // the same conditions as a tap.
        if (_btnClose.isActiveAndEnabled && _btnClose.interactable)
        {
            OnCloseClick();
        }
    }

    public override void OnDepthChanged()
    {
        base.OnDepthChanged();
        // The dialog stays visible only while the collection group is current. Any other group
        // hides it, and returning to the collection shows it again.
        if (MonoSingleton<UIManager>.instance.curGroup != EGroup.COLLECTION)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    public void UpdatePowerInfo(DobblePowerProperty powerProperty)
    {
        _currentPowerProperty = powerProperty;
        var tempSkillId = new Skill_ID_Level(powerProperty.powerUpID,powerProperty.level);
        // The key combines the power id with its level, so each level has its own skill entry with
        // its own costs, card requirement and parameter texts.
        MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(tempSkillId, out var skillProperty);
        _currentSkillProperty = skillProperty;

        var loadingBG = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(powerProperty.loadingBG);
        _bgDialog.sprite = loadingBG;
        _txtLevelInTitle.text = string.Empty + skillProperty.level;
        _txtPowerNameInTitle.text = LocalizationManager.Get(skillProperty.name);
        _txtPowerName.text = LocalizationManager.Get(skillProperty.name);
        _imgPower.sprite = _powerSpriteSet[skillProperty.icon];

        // Cards for this power are found in the inventory through the character id. A missing
        // inventory entry counts as zero cards.
        var inventoryItem = GetPowerCardInventory(skillProperty.characterID);

        var cardCount = inventoryItem == null ? 0 : inventoryItem.count;
        _levelBar.InitBar(cardCount, skillProperty.levelUpCard);
        // Level 10 is treated as the cap. The level badge and prompt show only below it, and
        // OnLevelUpClick refuses at exactly 10.
        if (skillProperty.level< 10)
        {
            _goDobbleLevel.SetActive(true);
            var isAvailableLevelUp = cardCount >= skillProperty.levelUpCard;
            _LevelUpPrompt.gameObject.SetActive(isAvailableLevelUp);
            if (isAvailableLevelUp)
            {
                // Cancelling first keeps repeated refreshes from stacking tweens on the prompt.
                // The prompt then restarts at local Y -2 and, after a 0.3 second delay, ping-pongs
                // to Y 8 every 0.5 seconds.
                LeanTween.cancel(_LevelUpPrompt.gameObject);
                _LevelUpPrompt.gameObject.transform.localPosition = new Vector3(_LevelUpPrompt.gameObject.transform.localPosition.x, -2f, _LevelUpPrompt.gameObject.transform.localPosition.z);
                LeanTween.moveLocalY(_LevelUpPrompt.gameObject, 8f, 0.5f).setDelay(0.3f).setLoopPingPong();
            }
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }
        _txtLevel.text = skillProperty.level.ToString();

        // Only the first equipped set is checked. When no set is equipped, this block leaves the
        // equip label untouched.
        if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count > 0)
        {
            var dobbleInBattleSet = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
            if (dobbleInBattleSet.skillIdSlotDic.ContainsKey(skillProperty.id))
            {
                _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
                _btnEquip.interactable = false;
            }
            else
            {
                _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
            }
        }

        _skillDesc.text = LocalizationManager.Get(skillProperty.description);
        // Every row is hidden and cleared first, then the loop shows one row per parameter name,
        // so extra rows from a power with more parameters do not linger. _listLevelUpTxt must hold
        // at least as many entries as powerParameterNames, or the indexing throws.
        foreach (var txtItem in _listLevelUpTxt)
        {
            txtItem.gameObject.transform.parent.gameObject.SetActive(false);
            txtItem.text = string.Empty ;
        }
        for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
        {
            _listLevelUpTxt[i].gameObject.transform.parent.gameObject.SetActive(true);
            // isEnoughCard still holds the result of the previous UpdateLevelUpBtn call, because
            // this method refreshes it only further down.
            if (isEnoughCard)
            {
                _listLevelUpTxt[i].text = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            }
            else
            {
                var tempText = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
                // With too few cards, the text is cut at its first '<', so a '<' at index 7 keeps
                // the first 7 characters. A '<' at index 0, or none at all, leaves the text whole,
                // because only a positive index triggers the cut.
                int beginIndex = tempText.IndexOf('<');
                if (beginIndex > 0)
                {
                    tempText = tempText.Substring(0, beginIndex);
                }
                _listLevelUpTxt[i].text = tempText;
            }
        }

        if (_currentSkillProperty.isActivated)
        {
            _btnEquip.interactable = true;
            // An activated power below the cap hides the max marker and lets UpdateLevelUpBtn
            // choose between the enabled and disabled level-up buttons and fill in cost and
            // reward.
            if (skillProperty.level < 10)
            {
                _btnLevelUpMax.SetActive(false);
                _btnLevelUp.interactable = _btnLevelUpDisable.interactable = true;
                UpdateLevelUpBtn();
            }
            else
            {
                _goReward.SetActive(false);
                _btnLevelUpMax.SetActive(true);
                _btnLevelUp.interactable = _btnLevelUpDisable.interactable = false;
            }
        }
        else
        {
            // An inactive power cannot be equipped or levelled. The only action offered is unlock,
            // and only once the player's duel points reach the required arena.
            _btnEquip.interactable = _btnLevelUp.interactable = _btnLevelUpDisable.interactable = false;
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(false);
            _goReward.SetActive(false);
            _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");

            var availableArenaNums = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
            // Example: if the duel points map to arena 3 and unlockArenaNum is 4, the unlock
            // button hides and the message is formatted with 4. At arena 4 or higher, the unlock
            // button shows.
            if (availableArenaNums >= powerProperty.unlockArenaNum)
            {
                _btnUnlock.gameObject.SetActive(true);
                _goDisableUnlock.SetActive(false);
            }
            else
            {
                _btnUnlock.gameObject.SetActive(false);
                _goDisableUnlock.SetActive(true);

                _txtDisableUnlock.text = string.Format(LocalizationManager.Get("LOC_DOBBLE_PROFILE_UNLOCK_ARENA_MSG"), powerProperty.unlockArenaNum);
            }
                
        }
    }

    /// <summary>
    /// Picks the visible level-up button from the card count alone. The gold check only colours the
    /// cost red or white and leaves the gold shortfall to the error dialog in OnLevelUpClick. The
    /// inactive branch repeats the unlock gating from UpdatePowerInfo using the stored power
    /// property.
    /// </summary>
    void UpdateLevelUpBtn()
    {
        if (_currentSkillProperty == null)
        {
            return;
        }

        if (_currentSkillProperty.isActivated)
        {
            // Both buttons share the same cost text, so switching between them needs no further
            // update.
            _txtLevelUpCost.text = _txtLevelUpCostDisable.text = _currentSkillProperty.levelUpGold + string.Empty;
            _txtReward.text = "+" + _currentSkillProperty.levelUpReward;
            var inventoryItem = GetPowerCardInventory(_currentSkillProperty.characterID);
            // Example: with 12 cards and levelUpCard 10, the active button shows and isEnoughCard
            // becomes true. With 9 cards, the disabled button shows instead.
            if (inventoryItem != null && inventoryItem.count >= _currentSkillProperty.levelUpCard)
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
            _goReward.SetActive(true);
        }
        else
        {
            _btnEquip.interactable = _btnLevelUp.interactable = _btnLevelUpDisable.interactable = false; ;
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(false);
            _goReward.SetActive(false);
            _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
            var availableArenaNums = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
            if (availableArenaNums >= _currentPowerProperty.unlockArenaNum)
            {
                _btnUnlock.gameObject.SetActive(true);
                _goDisableUnlock.SetActive(false);
            }
            else
            {
                _btnUnlock.gameObject.SetActive(false);
                _goDisableUnlock.SetActive(true);

                _txtDisableUnlock.text = string.Format(LocalizationManager.Get("LOC_DOBBLE_PROFILE_UNLOCK_ARENA_MSG"), _currentPowerProperty.unlockArenaNum);
            }
        }
    }

    void OnLevelUpClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        // This cap check runs before any card or gold test.
        if (_currentSkillProperty.level == 10)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_POWERMAX"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER);
            return;
        }

        var inventoryItem = GetPowerCardInventory(_currentSkillProperty.characterID);
        // The card test comes before the gold test, so a player short of both sees only the
        // not-enough-cards error.
        if (inventoryItem != null && inventoryItem.count >= _currentSkillProperty.levelUpCard)
        {
            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                //level up
                StartCoroutine(PowerLevelUp(_currentSkillProperty.characterID));
                // Removing the listener stops the active button from sending a second request
                // while this one is in flight. It is added back on failure in PowerLevelUp, or in
                // OnLevelUpComplete after the level-up dialog.
                _btnLevelUp.onClick.RemoveListener(OnLevelUpClick);
                // The time parts are appended as numbers with no separators, so at 9:05:03.042 the
                // id ends in "_95342".
                var transitionID = "levelup_power_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
                MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.LEVEL_UP, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, null, "gold", false, "gold", "softcurrency", _currentSkillProperty.levelUpGold, transitionID, string.Empty);
            }
            else
            { //golds not enough
                var dialog = (DialogLevelUpError)MonoSingleton<UIManager>.instance.Open("DialogLevelUpError");
                dialog.InitUI(DialogLevelUpError.BuyErrorType.GoldNotEnough, _currentSkillProperty.levelUpGold);
            }
        }
        else
        { //power not enough
            var dialog = (DialogLevelUpError)MonoSingleton<UIManager>.instance.Open("DialogLevelUpError");
            dialog.InitUI(DialogLevelUpError.BuyErrorType.PowerNotEnough, _currentSkillProperty.levelUpCard, _currentSkillProperty.name);
        }
    }


    IEnumerator PowerLevelUp(string powerId)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        // Gold is taken locally before the request so the balance updates at once. The error
        // branch below adds the same amount back and saves again.
        UserProfileManager.instance.gold -= _currentSkillProperty.levelUpGold ;
        UserProfileManager.instance.Save();
        
        var param = new PowerLevelUpParameter();
        param.powerId = powerId;

        var result = MonoSingleton<NetworkManager>.instance.SendMessage<IPowerLevelUpAPI, PowerLevelUpParameter, PowerLevelUpResult>(param, null, null, true);

        // Running the request as a nested coroutine suspends this one until it finishes, so result
        // can be read afterwards.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debugger.Log(string.Format("<color=red>power level up failed!</color>"));
            UserProfileManager.instance.gold += _currentSkillProperty.levelUpGold;
            UserProfileManager.instance.Save();
            _btnLevelUp.onClick.AddListener(OnLevelUpClick);
            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        Debugger.Log(string.Format("<color=green>power level up success</color>"));
        List<string> dailyMissionNotifyMsg = new List<string>();
        // Counts one level-up toward the matching daily mission. Any messages it produces are
        // collected into the list and shown by the task message control.
        MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.bonus_level_up_x_time, DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionNotifyMsg, true);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionNotifyMsg);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();

        PowerInfo powerInfo = null;
        // Only an existing local entry is bumped. The server's items and inventory then replace
        // the local copies, which also brings in the reduced card count.
        if (UserProfile.current.gameInfo.powerInfos.TryGetValue(powerId, out powerInfo))
        {
            powerInfo.level++;
        }
        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
        UserProfileManager.instance.Save();
        MonoSingleton<LoadingManager>.instance.HideLoading();
        OnLevelUpSuccess();

        MonoSingleton<AnalyticsLogger>.instance.headerProperties.UpdateEvent(ETrackEvent.AddGoldSpent, _currentSkillProperty.levelUpGold);
        MonoSingleton<AnalyticsLogger>.instance.StartCoroutine(MonoSingleton<AnalyticsLogger>.instance.StartSyncLtdHeader());

        AnalyticsLogger.ItemUpgradeLog para = new AnalyticsLogger.ItemUpgradeLog();
        // The upgrade id starts as the power id followed by its new level. It then gains "_" plus
        // the id of each other power that is also upgradable.
        var upgradeID = powerId + powerInfo.level;
        List<DobbleSkillProperty> upgradePowers = new List<DobbleSkillProperty>();
        foreach (var power in UserProfile.current.gameInfo.powerInfos)
        {
            if (power.Value.id != powerId)
            {
                var inventory = GetPowerCardInventory(power.Value.id);
                var intPowerID = 0;
                MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(power.Value.id, out intPowerID);
                var idLevel = new Skill_ID_Level(intPowerID, power.Value.level);
                MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(idLevel, out var skillProperty);
                var currentCount = inventory == null ? 0 : inventory.count;
                // Another power counts as upgradable if its cards meet its own levelUpCard and the
                // current gold plus the cost just paid covers its levelUpGold.
                if (currentCount >= skillProperty.levelUpCard && UserProfile.current.gameInfo.gold + _currentSkillProperty.levelUpGold >= skillProperty.levelUpGold)
                {
                    upgradeID = upgradeID + "_" + power.Value.id;
                    upgradePowers.Add(skillProperty);
                }
            }
        }
        para.UpgradeId = upgradeID;
        para.ItemId = powerId;
        para.ItemType = "power";
        para.ItemLevelNext = powerInfo.level;
        para.UpgradeRequirementCards = _currentSkillProperty.levelUpCard;
        para.UpgradeRequirementGold = _currentSkillProperty.levelUpGold;
        var curCardInventory = GetPowerCardInventory(powerId);
        // The card and gold figures add back what this upgrade consumed. With 3 cards left and
        // levelUpCard 10 it logs 13, and with no inventory entry it logs just 10.
        para.AvailableCards = curCardInventory == null ?  _currentSkillProperty.levelUpCard : curCardInventory.count + _currentSkillProperty.levelUpCard;
        para.AvailableGold = UserProfile.current.gameInfo.gold + _currentSkillProperty.levelUpGold;
        para.ActionOnItem = "upgrade";

        MonoSingleton<AnalyticsLogger>.instance.LogUpgradeItem(para);
        // Logs one extra "upgradable" entry per other power found above, all sharing the same
        // upgrade id as the "upgrade" entry.
        for (int i = 0; i < upgradePowers.Count; i++)
        {
            var upgradepowerID = MonoSingleton<DobbleDataManager>.instance.GetStringSkillID(upgradePowers[i].id);
            AnalyticsLogger.ItemUpgradeLog para2 = new AnalyticsLogger.ItemUpgradeLog();
            para2.UpgradeId = upgradeID;
            para2.ItemId = upgradepowerID;
            para2.ItemType = "power";
            para2.ItemLevelNext = upgradePowers[i].level;
            para2.UpgradeRequirementCards = upgradePowers[i].levelUpCard;
            para2.UpgradeRequirementGold = upgradePowers[i].levelUpGold;
            var cardInventory = GetPowerCardInventory(upgradepowerID);
            para2.AvailableCards = cardInventory.count;
            para2.AvailableGold = UserProfile.current.gameInfo.gold + _currentSkillProperty.levelUpGold;
            para2.ActionOnItem = "upgradable";
            MonoSingleton<AnalyticsLogger>.instance.LogUpgradeItem(para2);
        }
    }

    /// <summary>
    /// Hides both this dialog and the collection scene while the level-up dialog runs. Its
    /// OnLevelUpComplete event brings them back.
    /// </summary>
    void OnLevelUpSuccess()
    {
        var dialog = (UIDialogLevelUp)MonoSingleton<UIManager>.instance.Open("UIDialogLevelUp");
        dialog.OnLevelUpComplete += OnLevelUpComplete;
        dialog.SetPowerData(_currentSkillProperty, _currentPowerProperty, _imgPower.sprite);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").Hide();
        gameObject.SetActive(false);

        var currentType = AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS;
        var topScreenType = AnalyticsLogger.EScreenType.DIALOG_POWER_UPGRADE;
        MonoSingleton<UIManager>.instance.TopScreenType = topScreenType;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(currentType, topScreenType, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    void OnLevelUpComplete(int rewardGem)
    {
        // Example: with 500 gems and a 20-gem reward, the top bar shows 480 until OnCloseClick
        // flies the 20 in.
        _currentRewardGem += rewardGem;
        MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo")._txtGem.text = string.Format("{0:n0}", UserProfile.current.gameInfo.gem - _currentRewardGem);
        // Reactivating must come before StartCoroutine, since Unity does not start coroutines on
        // an inactive object. OnEnable also runs here and refreshes the level-up buttons.
        gameObject.SetActive(true);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").Show();
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);
        // The coroutine resumes only after this method finishes, so the refresh sees the config
        // reloaded by UpdateConfig and the power cards regenerated below.
        StartCoroutine(DelayUpdatePowerInfo());
        MonoSingleton<DobbleDataManager>.instance.UpdateConfig();
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower.GeneratePowerCards(UISceneCollection.EDobbleSettingType.Attacker,true);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.InitDobbleAndPower();
    }

    IEnumerator DelayUpdatePowerInfo()
    {
        // Waits until the end of the frame before rebuilding the view from the stored power
        // property.
        yield return new WaitForEndOfFrame();
        UpdatePowerInfo(_currentPowerProperty);
    }
    void OnUnLockClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        // Works as a toggle. With the shop closed, it opens the shop, flags that it came from
        // here, hands over this dialog's object and hides it. With the shop open, it closes the
        // topmost UI instead.
        if (!MonoSingleton<UIManager>.instance.IsOpen("UISceneShop"))
        {
            
            var uiSceneShop = (UISceneShop)MonoSingleton<UIManager>.instance.Open("UISceneShop");
            uiSceneShop._isFromDialogCardInfo = true;
            GameObject go = MonoSingleton<UIManager>.instance.GetUIComponent<Transform>("UIDialogPowerCardInfo").gameObject;
            uiSceneShop._powerCardInfo = go;
            var currentType = AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS;
            var trackName = "unlock power";
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(currentType, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), currentType.ToString(), trackName);
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        else
        {
            MonoSingleton<UIManager>.instance.CloseTop();
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        }
    }

    void OnEquipClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        // Tutorial step 1009 is marked done on any equip press, before the activation check can
        // return.
        if (!TutorialProgressRecorder.IsTutorialCompleted(1009))
        {
            TutorialProgressRecorder.UpdateProgress(1009, true);
            TutorialProgressRecorder.SyncProgress();
        }

        if (!_currentSkillProperty.isActivated)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint("Please select active power to equip!", 1f, 1, GlobalUIHint.EHintTextPos.CENTER);
            return;
        }

        if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count > 0)
        {
            var dobbleInBattleSet = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
            var needExcange = true;
            int deskId = 0;
            int slotIndex = 0;
            // skillIdSlotDic maps skill ids to slot indexes. This loop finds the skill already
            // sitting in the slot selected in the power panel; if several match, the last one
            // wins.
            foreach (var item in dobbleInBattleSet.skillIdSlotDic)
            {
                if (MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower._currentSlotIndex == item.Value)
                {
                    needExcange = false;
                    deskId = item.Key;
                    slotIndex = item.Value;
                }
            }
            // Empty slot: the current skill at its current level is simply marked as equipped in
            // the selected slot.
            if (needExcange)
            {
                foreach (var item in MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.Values)
                {
                    if (item.id == _currentSkillProperty.id && item.level == _currentSkillProperty.level)
                    {
                        item.isEquiped = true;
                        item.equipedSlot = MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower._currentSlotIndex;
                    }
                }
            }
            else
            {
                // Occupied slot: every level of the skill found there is unequipped, and the
                // current skill takes its slot. The second test runs after the first for each
                // entry, so choosing the skill already in the slot leaves its current level
                // equipped.
                foreach (var item in MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.Values)
                {
                    if (item.id == deskId)
                    {
                        item.isEquiped = false;
                    }

                    if (item.id == _currentSkillProperty.id && item.level == _currentSkillProperty.level)
                    {
                        item.isEquiped = true;
                        item.equipedSlot = slotIndex;
                    }
                }
            }
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_EQUIPDOBFIRST"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER);
        }

        // The equipped set is rebuilt from the isEquiped flags set above and then saved. This also
        // runs when no set was equipped and only the hint was shown.
        MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped = MonoSingleton<DobbleDataManager>.instance.GetEquiped();
        MonoSingleton<DobbleInBattle>.instance.SaveEquip();
        UserProfileManager.instance.Save();

        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.InitDobbleAndPower();
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower.ChangeSelectCard();
        OnCloseClick();
    }

    /// <summary>
    /// Scans the player's inventory in order, maps each item through the power card templates, and
    /// returns the first card belonging to powerId. It returns null if nothing matches; items with
    /// no template are skipped.
    /// </summary>
    InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem inventoryItem = null;
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo cardInfo;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out cardInfo);
            if (cardInfo != null && cardInfo.powerId == powerId)
            {
                inventoryItem = item;
                break;
            }
        }
        return inventoryItem;
    }

    void OnCloseClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Gems collected from level-ups fly into the collection scene only now. Until then, the
        // top bar showed the lowered count.
        if (_currentRewardGem > 0)
        {
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").FlyRewardGem(_currentRewardGem);
        }
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._isAvailableForClick = true;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.isAvailable = true;
        var topScreenType = AnalyticsLogger.EScreenType.COLLECTION_POWER;
        var currScreenType = AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS;
        MonoSingleton<UIManager>.instance.TopScreenType = topScreenType;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(currScreenType, topScreenType, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        MonoSingleton<UIManager>.instance.Close(this);
    }
}
