/*
 * Renders one past PvP battle record as a row in a list. Assigning pvpBattleResultInfo fills the
 * row from the rival's side of the battle: avatar, name, points, level, the win, lose or draw
 * styling, the time since the battle, and the mode and theme. It also builds battleData for a
 * rematch. Clicking the row raises onClick, and setting isSelect tweens the row between its
 * collapsed and expanded heights. The Fight button runs DelayStartBattle, which checks energy, may
 * show a prompt and restart itself, spends energy with an animation, and finally invokes
 * onClickFight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIControlTournamentBattleCell : MonoBehaviour, IPointerClickHandler
{
    private const string SP_PVP_THEME_BG = "ThemeItemBg";
    private const string SP_PVP_THEME_ITEM_BG = "PVPThemeBg";

    private const string DIALOG_PLAYER_PROFILE = "UIDialogProfile";

    private const string LOC_DUEL_RESULTTITLE_WIN = "LOC_TITLEWIN";
    private const string LOC_DUEL_RESULTTITLE_LOSE = "LOC_TITLELOSE";
    private const string LOC_DRAW = "LOC_DRAW";
    /// <summary>
    /// Duration passed to the flying-energy animation; DelayStartBattle waits 1 s and then 0.5 s,
    /// so the two waits add up to this 1.5 s.
    /// </summary>
    private const float flyingTime = 1.5f;

    #region event
    public Callback<UIControlTournamentBattleCell> onClick;
    public Callback<AiPVPBattleResultInfo> onClickReview;
    public Callback onClickFight;
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clicks on a row that is already selected are ignored, so selecting it again does not
        // rerun the expand tween.
        if(onClick != null && !_isSelect)
        {
            AudioManager.Instance.PlaySFX("SFX_Button");
            onClick.Invoke(this);
        }
    }
    #endregion
    #region M - V

    bool _isSelect = false;
    public bool isSelect
    {
        get { return _isSelect; }
        set
        {
            _isSelect = value;
            // On expand, the detail content is hidden and the root is activated at the collapsed
            // height first, so the tween visibly starts from 209. The detail content and the
            // static isItemExpanded flag are set only after the 0.3 s grow to 755 completes.
            if (_isSelect)
            {
                _rtfExpandInfo.gameObject.SetActive(false);
                _rtfExpandroot.gameObject.SetActive(true);
                _rtfExpandroot.sizeDelta = new Vector2(_rtfExpandroot.sizeDelta.x, _itemHeight);
                LeanTween.value(this.gameObject, _itemHeight, _itemHeightMax, 0.3f).setOnUpdate(OnUpdateLayout).setOnComplete(() =>
                {
                    _rtfExpandroot.gameObject.SetActive(true);
                    _rtfExpandInfo.gameObject.SetActive(true);
                    UILayoutPVPRecordPage.isItemExpanded = true;
                });
            }
            else
            {
                // On collapse, the detail content hides immediately. The root is deactivated only
                // when the shrink finishes, so it stays visible while it animates.
                _rtfExpandInfo.gameObject.SetActive(false);
                LeanTween.value(this.gameObject, _itemHeightMax, _itemHeight, 0.3f).setOnUpdate(OnUpdateLayout).setOnComplete(() =>
                {
                    _rtfExpandroot.gameObject.SetActive(false);
                });
            }
        }
    }

    AiPVPBattleResultInfo _pvpBattleResultInfo;
    public AiPVPBattleResultInfo pvpBattleResultInfo
    { 
        get 
        { 
            return _pvpBattleResultInfo; 
        }
        set 
        { 
            // The current user is matched by account id, first against the attacker and then
            // against the defender. The other side becomes enemyInfo, and every rival field below
            // reads from it.
            _pvpBattleResultInfo = value;

            AiPVPPlayerInfo playerSelfInfo = null;
            AiPVPPlayerInfo enemyInfo = null;

            if (_pvpBattleResultInfo.attackerInfo.userId == UserProfile.current.account.id)
            {
                playerSelfInfo = _pvpBattleResultInfo.attackerInfo;
                enemyInfo = _pvpBattleResultInfo.defenderInfo;
            }
            else if (_pvpBattleResultInfo.defenderInfo.userId == UserProfile.current.account.id)
            {
                playerSelfInfo = _pvpBattleResultInfo.defenderInfo;
                enemyInfo = _pvpBattleResultInfo.attackerInfo;
            }

            // When the icon is null, the avatar keeps its previous sprite. When the asset lookup
            // returns null, the ?? falls back to the default portrait.
            if (enemyInfo.icon != null)
            {
                _imgAvatar.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(enemyInfo.icon) ??
                                    MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            }

            // Both localized strings are format strings. The rival's nickname fills {0}, and
            // defend-type challenges use the revenge wording.
            string attackOrRevenge = LocalizationManager.Get("LOC_REVENGE_ATTACK");
            if (_pvpBattleResultInfo.gameInfo.challengeType == ChallengeType.Defend)
                attackOrRevenge = LocalizationManager.Get("LOC_REVENGE_REVENGE");

            _txtRivalNickName.text = string.Format(attackOrRevenge, enemyInfo.nickName);
            _txtRivalDuelPoint.text = enemyInfo.duelPoint.ToString();
            _txtRivalLevel.text = enemyInfo.level.ToString();

            // The outcome comes from the sign of the DuelPoint reward: positive means win,
            // negative means lose and zero means draw. Without such a reward, the result widgets
            // keep whatever they showed before.
            ItemInfo duelPointInfo = _pvpBattleResultInfo.rewards.Find(s => s.type == ItemType.DuelPoint);

            if (duelPointInfo != null)
            {
                if (duelPointInfo.count > 0)
                {
                    _txtResult.text = LocalizationManager.Get(LOC_DUEL_RESULTTITLE_WIN);
                    _txtResult.GetComponent<Shadow>().effectColor = COLOR_WIN_SHADOW;
                    _txtResult.GetComponent<Outline>().effectColor = COLOR_WIN_SHADOW;

                    _txtRivalNickName.GetComponent<Shadow>().effectColor = COLOR_WIN_SHADOW;
                    _txtRivalNickName.GetComponent<Outline>().effectColor = COLOR_WIN_SHADOW;

                    _rtfLoseLayer.gameObject.SetActive(false);

                    if (duelPointInfo != null)
                    {
                        // Gains get an explicit plus sign (15 shows as "+15"). Losses already
                        // carry the minus sign from ToString (-12 shows as "-12").
                        _txtDuelPointResult.text = "+" + duelPointInfo.count.ToString();
                        _txtDuelPointResult.GetComponent<Shadow>().effectColor = COLOR_WIN_SHADOW;
                        _txtDuelPointResult.GetComponent<Outline>().effectColor = COLOR_WIN_SHADOW;
                    }

                    _imgWinlose.sprite = _spResultWin;
                }
                else if (duelPointInfo.count < 0)
                {
                    _txtResult.text = LocalizationManager.Get(LOC_DUEL_RESULTTITLE_LOSE);
                    _txtResult.GetComponent<Shadow>().effectColor = COLOR_LOSE_SHADOW;
                    _txtResult.GetComponent<Outline>().effectColor = COLOR_LOSE_SHADOW;

                    _txtRivalNickName.GetComponent<Shadow>().effectColor = COLOR_LOSE_SHADOW;
                    _txtRivalNickName.GetComponent<Outline>().effectColor = COLOR_LOSE_SHADOW;

                    _rtfLoseLayer.gameObject.SetActive(true);

                    if (duelPointInfo != null)
                    {
                        _txtDuelPointResult.text = duelPointInfo.count.ToString();
                        _txtDuelPointResult.GetComponent<Shadow>().effectColor = COLOR_LOSE_SHADOW;
                        _txtDuelPointResult.GetComponent<Outline>().effectColor = COLOR_LOSE_SHADOW;
                    }

                    _imgWinlose.sprite = _spResultLose;
                }
                else //Draw
                {
                    _txtResult.text = LocalizationManager.Get(LOC_DRAW);

                    _rtfLoseLayer.gameObject.SetActive(false);

                    _txtDuelPointResult.gameObject.SetActive(false);
                    _imgWinlose.gameObject.SetActive(false);
                }


            }

            SetDobblePowerImg(enemyInfo.dobbles, enemyInfo.powers);

            // gameInfo.time is in milliseconds and is divided by 1000 to match the server
            // timestamp, which is in seconds.
            System.DateTime battleDateTime = TimeUtility.ToDateTime(_pvpBattleResultInfo.gameInfo.time / 1000);
            System.DateTime nowDateTime = TimeUtility.ToDateTime(TimeManager.instance.serverStampSeconds);

            var dateDiff = nowDateTime - battleDateTime;

            // Negative parts, which occur when the battle time is ahead of the server clock, are
            // clamped to 0. Days fold into hours: 1 day, 3 h and 20 min is shown as 27 and 20.
            int days = dateDiff.Days >= 0 ? dateDiff.Days : 0;
            int hours = dateDiff.Hours >= 0 ? dateDiff.Hours : 0;
            int minutes = dateDiff.Minutes >= 0 ? dateDiff.Minutes : 0;
            _txtDaysAgo.text = string.Format(LocalizationManager.Get("LOC_DUEL_TIMEAGO"),
                days * 24 + hours, minutes);

            int modeId = -1;
            int themeId = -1;

            // int.TryParse writes 0 when parsing fails, so the -1 starting values are replaced
            // anyway and an unparsable id becomes 0.
            int.TryParse(_pvpBattleResultInfo.gameInfo.modeId, out modeId);
            int.TryParse(_pvpBattleResultInfo.gameInfo.themeId, out themeId);

            _themeID = themeId;
            _modeID = modeId;

            // The three theme fields on the returned battle data are overwritten from the theme
            // record, so a rematch uses this battle's theme.
            battleData = PVPDataManager.instance.GetBattleDataByID(modeId);

            PVPThemeData themeInfo = PVPDataManager.instance.GetThemeInfoByID(themeId);

            battleData.symbolTheme = themeInfo.symbolName;
            battleData.theme = themeInfo.inGameBG;
            battleData.chapterName = themeInfo.chapterName;

            if (!string.IsNullOrEmpty(_pvpBattleResultInfo.gameInfo.symbolId))
            {
                PVPThemeData itSymbolTheme = PVPDataManager.instance.pvpThemes.Find(s => s.symbolName == _pvpBattleResultInfo.gameInfo.symbolId);
            }

            string spName = "pve_theme";

            // The row background key is "pve_theme" plus the theme id, so theme 3 looks up
            // "pve_theme3" in the set loaded by spSetThemeItemBg.
            _imgBg.sprite = spSetThemeItemBg[spName + themeInfo.id];

            string modeString;

            // The mode label checks in order: classic first, then any positive
            // survivalIncreaseTimePerSymbol, and otherwise the default rule name.
            if (battleData.isClassic)
            {
                modeString = LocalizationManager.Get("LOC_PVP_RULENAME_4");
            }
            else if (battleData.survivalIncreaseTimePerSymbol > 0)
            {
                modeString = LocalizationManager.Get("LOC_PVP_RULENAME_3");
            }
            else
            {
                modeString = LocalizationManager.Get("LOC_PVP_RULENAME_1");
            }

            _txtModes.text = modeString;
            // The chapter name stored on battleData is itself used as the localization key for the
            // theme label.
            _txtTheme.text = LocalizationManager.Get($"{battleData.chapterName}");

            // The theme artwork is keyed by the theme's PVPItemBG name, and the current sprite is
            // replaced only when the lookup returns a sprite.
            Sprite bg = spSetThemeBg[PVPDataManager.instance.GetThemeInfoByID(themeId).PVPItemBG];

            if (bg != null)
            {
                _imgThemeBg.sprite = bg;
            }
        }
    }

    public BattleData battleData;

    /// <summary>
    /// These are the collapsed and expanded heights in UI units, and they are the two ends of the
    /// tween run by isSelect.
    /// </summary>
    float _itemHeight = 209f;
    float _itemHeightMax = 755f;

    /// <summary>
    /// Shadow and outline colours shared by the result, nickname and duel-point texts, so the whole
    /// row is tinted by the outcome.
    /// </summary>
    Color32 COLOR_WIN_SHADOW = new Color32(0x40,0x52,0x80,0xFF);
    Color32 COLOR_LOSE_SHADOW = new Color32(0x7E,0x1E,0x1A,0xFF);

    [SerializeField]
    RectTransform _rtfExpandInfo;
    [SerializeField]
    RectTransform _rtfExpandroot;
    [SerializeField]
    Image _imgBg;

    [SerializeField]
    Image _imgAvatar;
    [SerializeField]
    RectTransform _rtfAvatarArea;
    [SerializeField]
    Text _txtRivalNickName;
    [SerializeField]
    Text _txtRivalDuelPoint;
    [SerializeField]
    Text _txtRivalLevel;
    [SerializeField]
    Text _txtResult;
    [SerializeField]
    RectTransform _rtfLoseLayer;
    [SerializeField]
    Image _imgWinlose;
    [SerializeField]
    Text _txtDuelPointResult;
    [SerializeField]
    Text _txtDaysAgo;
    [SerializeField]
    Text _txtModes;
    [SerializeField]
    Text _txtTheme;
    [SerializeField]
    Image _imgThemeBg;
    [SerializeField]
    Button _btnReview;

    [Header("Dobble")]
    [SerializeField]
    Image _imgPlayerDobble;
    [SerializeField]
    List<Image> _imgPlayerPowers;
    [SerializeField]
    Text _txtPlayerDobbleLevel;
    [SerializeField]
    List<Text> _txtPlayerPowerLevel;
    [SerializeField]
    Sprite _spResultWin;
    [SerializeField]
    Sprite _spResultLose;

    [Header("Bottom")]
    [SerializeField]
    Button _btnFight;
    [SerializeField]
    RectTransform _rtfEnergy;
    [SerializeField]
    Text _txtEnergyCost;
    [SerializeField]
    GameObject _flyingEnergy;
    [SerializeField]
    RectTransform _imgEnergyOnBtnOk;

    
    /// <summary>
    /// These hold -1 until pvpBattleResultInfo is assigned, and the assignment stores the parsed
    /// mode and theme ids here.
    /// </summary>
    int _themeID = -1;
    int _modeID = -1;
    string _symbolID = string.Empty;



    /// <summary>
    /// Write-only setters that overwrite the rival texts directly, without touching
    /// pvpBattleResultInfo.
    /// </summary>
    public int duelPoint
    {
        set
        {
            _txtRivalDuelPoint.text = value.ToString();
        }
    }

    public int level
    {
        set
        {
            _txtRivalLevel.text = value.ToString();
        }
    }

    public int themeID
    {
        get { return _themeID; }
    }
    public int modeID
    {
        get { return _modeID; }
    }
    public string symbolID
    {
        get { return _symbolID; }
    }
    #endregion

    #region framework
    SpriteSet _spSetThemeBg;
    /// <summary>
    /// Loads the sprite set on first use and caches it. If the lookup returns null, it is tried
    /// again on the next access.
    /// </summary>
    private SpriteSet spSetThemeBg
    {
        get
        {
            if (_spSetThemeBg == null)
            {
                _spSetThemeBg = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_PVP_THEME_BG);
            }
            return _spSetThemeBg;
        }
    }
    SpriteSet _spSetThemeItemBg;
    private SpriteSet spSetThemeItemBg
    {
        get
        {
            if (_spSetThemeItemBg == null)
            {
                _spSetThemeItemBg = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_PVP_THEME_ITEM_BG);
            }
            return _spSetThemeItemBg;
        }
    }

    /// <summary>
    /// Receives each interpolated height from the isSelect tween. Setting preferredHeight makes the
    /// parent layout reflow, while the expand root is resized to match.
    /// </summary>
    void OnUpdateLayout(float currentHeight)
    {
        
        GetComponent<LayoutElement>().preferredHeight = currentHeight;
        _rtfExpandroot.sizeDelta = new Vector2(_rtfExpandroot.sizeDelta.x, currentHeight);
    }

    #endregion
    #region handle data
    void Start()
    {
        // Listeners are attached once here. Avatar clicks arrive through InputListener rather than
        // a Button.
        _btnReview.onClick.AddListener(OnClickReview);
        InputListener.Get(_rtfAvatarArea.gameObject).onPointerClick += OnClickProfile;

        // The fight runs as a coroutine so it can wait for the energy animation, and so the prompt
        // step can restart it.
        _btnFight.onClick.AddListener(()=>{
            StartCoroutine(DelayStartBattle());
        });
    }

    /// <summary>
    /// Set once the prompt step has been passed, so the restarted coroutine goes straight on.
    /// OnEnable clears it, so each time the row is shown the prompt can appear again.
    /// </summary>
    bool isSkipMessage = false;

    void OnEnable()
    {
        isSkipMessage = false;
    }

    void SetDobblePowerImg(List<DobbleInfo> dobbleID, List<PowerInfo> powerIDs)
    {
        // Every dobble writes to the same single image and level text, so the last entry in the
        // list is what stays visible.
        for (int i = 0; i < dobbleID.Count; i++)
        {
            string iconName= MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleID[i].id].icon;

            _imgPlayerDobble.sprite=MonoSingleton<RewardItemUtil>.instance.StandDobbleIcon[iconName];
            _txtPlayerDobbleLevel.text = dobbleID[i].level.ToString();
            _imgPlayerDobble.gameObject.SetActive(true);
        }

        for (int i = 0; i < powerIDs.Count; i++)
        {
            // The power id maps to a skill id, and the icon comes from that skill's level-1 entry.
            // The icon therefore does not change with level; the level is shown as text beside it.
            int id = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerIDs[i].id];

            string iconName = MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(id, 1)].icon;

            _imgPlayerPowers[i].sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[iconName];
            _txtPlayerPowerLevel[i].text = powerIDs[i].level.ToString();
            _imgPlayerPowers[i].gameObject.SetActive(true);
            break;
        }
    }

    private void OnClickReview()
    {
        if (onClickReview != null)
        {
            AudioManager.Instance.PlaySFX("SFX_Button");
            onClickReview.Invoke(_pvpBattleResultInfo);
        }
    }

    private void OnClickProfile(object obj, PointerEventData eventdata)
    {
        UIDialogProfile uiProfile = (UIDialogProfile)MonoSingleton<UIManager>.instance.Open(DIALOG_PLAYER_PROFILE);
        // Opens the profile of whichever side of the battle is not the current user.
        uiProfile.InitbyID(pvpBattleResultInfo.attackerInfo.userId == UserProfile.current.account.id
            ? pvpBattleResultInfo.defenderInfo.userId
            : pvpBattleResultInfo.attackerInfo.userId);
    }

    public void SetFightBtnEnable(bool isEnable)
    {
        // Disabling the button also hides it.
        _btnFight.interactable = isEnable;
        _btnFight.gameObject.SetActive(isEnable);
    }

    public void SetEnergyCost(int cost)
    {
        _txtEnergyCost.text = cost.ToString();
    }

    IEnumerator DelayStartBattle()
    {
        AudioManager.Instance.PlaySFX("SFX_ENTER");

        // Energy is short only if it is below the controller's current battle cost and there is no
        // unlimited-energy time left (-1). In that case the buy-energy dialog opens and the fight
        // stops here.
        if (UserProfile.current.gameInfo.energy < MonoSingleton<TournamentController>.instance.curBattleData.cost
            && MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1) 
        {
            UIDialogBuyEnergy.ShowDialog(); 
            yield break;
        }

        // When the record page asks for a pre-prompt, this run always ends. Either the dialog's
        // play action or an immediate call starts a new run with isSkipMessage set.
        if (!isSkipMessage && MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPRecordPage.isTriggerPrePrompt)
        {
            string title = string.Empty;
            string message = string.Empty;
            if (ArenaBoxSlotFullTipsShowRecords.shouldShowTips)
            {
                if (MonoSingleton<TournamentController>.instance.GetIsTriggerNoSlot())
                {
                    title = LocalizationManager.Get("LOC_ARENABOX_NOSLOT_TITLE");
                    message = LocalizationManager.Get("LOC_ARENABOX_NOSLOT_DES");
                }
                else
                {
                    title = LocalizationManager.Get("LOC_DUEL_ARENABOX_FULL_TITLE");
                    message = LocalizationManager.Get("LOC_DUEL_ARENABOX_FULL");
                }
                
                // The tip is recorded as shown before the dialog opens, whether or not the player
                // then presses play.
                ArenaBoxSlotFullTipsShowRecords.Record();
                MonoSingleton<TournamentController>.instance.uiSceneTournament.uiDialogPVPMessage.Init(title,
                message,
                LocalizationManager.Get("LOC_MAINMENU_PLAY"), 
                null,
                () =>
                {
                    isSkipMessage = true;
                    StartCoroutine(DelayStartBattle());
                });
            }
            else
            {
                isSkipMessage = true;
                StartCoroutine(DelayStartBattle());
            }
            yield break;
        }

        // With limited energy, input is blocked while an energy icon flies from the player-info
        // energy panel to the button. The cost is deducted after 1 s, and a further 0.5 s wait
        // lets the 1.5 s flight finish.
        if (MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            MonoSingleton<LoadingManager>.instance.ShowBlock();
            Vector3 startPosition = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>(
                "UIFixedPlayerInfo").EnergyPanel.GetComponent<RectTransform>().position;
            Vector3 endPosition = _imgEnergyOnBtnOk.position;
            GameObject flyingEnergy = Instantiate(_flyingEnergy);
            flyingEnergy.transform.SetParent(this.gameObject.transform);
            UIFlyingEnergy uiFlyingEnergy = flyingEnergy.GetComponent<UIFlyingEnergy>();
            if (uiFlyingEnergy != null)
            {
                // The amount shown in flight is the negated cost, so a cost of 5 flies as -5.
                uiFlyingEnergy.Flying(startPosition, endPosition, -battleData.cost, flyingTime);
            }

            yield return new WaitForSeconds(1);

            MonoSingleton<EnergyManager>.instance.UseEnergy(battleData.cost);

            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            // With unlimited energy, nothing is deducted, but the use-energy daily mission still
            // advances by 1 and its messages are shown.
            List<string> dailyMissionMessages = new List<string>();
            MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.use_x_energy, DailyMissonController.ECompareType.None, 0, "-1"
                , 1, dailyMissionMessages, true);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionMessages);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
        }
        // Re-enables the button and lifts the block on both paths, even though the block is shown
        // only on the limited-energy path.
        _btnFight.interactable = true;
        MonoSingleton<LoadingManager>.instance.HideBlock();
        if (onClickFight != null)
        {
            onClickFight.Invoke();
        }


    }

    #endregion

}
