/*
 * Shows one daily mission as a row with an icon, description, progress bar, reward and claim
 * button. Assigning missionStatus does all the drawing: it sets the claim and completed states,
 * then looks up the mission's template by ID in DailyMissionConfig. From that template it fills
 * progress, texts and reward, and SetMissionIcon picks the background sprite and sizes by mission
 * type. Sprites come from DailyMissonController and RewardItemUtil. Start wires the claim button,
 * and a click forwards the mission ID to DailyMissonController.GetReward.
 */
using System;
using Dobble.Net.PlayFabImpl;
using UnityEngine;
using UnityEngine.UI;

namespace Dobble
{
    public class UIControlMissionCell : MonoBehaviour
    {
        /// <summary>
        /// Keys into RewardItemUtil.instance.dailyMissionLocalIcon for the icon background. CARD_BG
        /// is used by a few card-framed cases in SetMissionIcon, and CARD_BLANK_BG by most other
        /// mission types.
        /// </summary>
        private const string CARD_BG = "card_big";
        private const string CARD_BLANK_BG = "common_circle_pic";

        /// <summary>
        /// Serializable so the references can be set in the Inspector as one group. SetMissionIcon
        /// reads its two images and resizes and repositions them per mission type.
        /// </summary>
        [Serializable]
        public class UIControlMissionIcon
        {
            public GameObject _goRoot;
            public Image _imgCardBg;
            public Image _imgIcon;
        }
        [SerializeField]
        public UIControlMissionIcon uiControlMissionIcon;

        [SerializeField]
        Text _txtMissionDesc;
        [SerializeField]
        Slider _sliProgressBar;
        [SerializeField]
        Text _txtProgress;
        [SerializeField]
        Button _btnClaim;
        [SerializeField]
        Text _txtRewardNum;
        [SerializeField]
        Image _imgRewardIcon;
        [SerializeField]
        RectTransform _rtfCompleteBanner;
		/// <summary>
		/// Claim button sprites. isFinish puts _spButtonFinish on the button when the mission is
		/// finished and _spButtonNormal otherwise.
		/// </summary>
		[SerializeField]
		Sprite _spButtonNormal;
		[SerializeField]
		Sprite _spButtonFinish;
        /// <summary>
        /// Sizes and offsets that SetMissionIcon applies to the icon images. These fields are
        /// public, so Unity serializes them, and values saved on the prefab or scene take
        /// precedence over these initializers.
        /// </summary>
        public Vector2 CARD_BG_SIZE = new Vector2(140, 140);
        public Vector2 BLANK_CARD_BG_SIZE = new Vector2(175, 175);
        public Vector2 DOBBLE_SIZE = new Vector2(150, 150);
        public Vector2 DOBBLE_POS = new Vector2(0, 6.56f);
        public Vector2 POWER_SIZE = new Vector2(96, 96);
        public Vector2 ARENA_BOX_SIZE = new Vector2(170, 170);
        public Vector2 FREE_BOX_SIZE = new Vector2(112, 112);
        public Vector2 COMBO_ICON_SIZE = new Vector2(100, 100);
        public Vector2 EVENT_ICON_SIZE = new Vector2(120, 120);
        public Vector2 EVENT_ICON_POS = new Vector2(-9, 0);
		public Vector2 ARENA_ICON_SIZE = new Vector2(108, 108);

        /// <summary>
        /// Status from the last missionStatus assignment. OnClickClaim reads it to decide whether a
        /// claim may be sent.
        /// </summary>
        MissionStatus _missionStatus;

        /// <summary>
        /// Write-only. True makes the claim button clickable and gives it the finish sprite; false
        /// makes it unclickable with the normal sprite. The sprite is set on the Image component of
        /// the button's own GameObject.
        /// </summary>
        public bool isFinish
        {
            set
            {
				bool b = value;
				if( b )
				{
						_btnClaim.interactable = true;
						_btnClaim.gameObject.GetComponent<Image>().sprite = this._spButtonFinish;
				}
				else
				{
						_btnClaim.interactable = false;
						_btnClaim.gameObject.GetComponent<Image>().sprite = this._spButtonNormal;
				}
            }
        }

        /// <summary>
        /// Write-only. True shows the completed banner, hides the claim button and grays the reward
        /// icon and count; false reverses all four. The missionStatus setter applies this after
        /// isFinish, so for a claimed mission the button is hidden whatever isFinish set.
        /// </summary>
        public bool isGotReward
        {
            set
            {
				bool b = value;
				if( b )
				{
						_rtfCompleteBanner.gameObject.SetActive(true);
						_btnClaim.gameObject.SetActive(false);
						_imgRewardIcon.color = Color.gray;
						_txtRewardNum.color = Color.gray;
				}
				else
				{
						_rtfCompleteBanner.gameObject.SetActive(false);
						_btnClaim.gameObject.SetActive(true);
						_imgRewardIcon.color = Color.white;
						_txtRewardNum.color = Color.white;
				}
            }
        }

        /// <summary>
        /// Write-only; maps a 0..1 ratio onto the slider with three adjustments. Exactly 0 hides
        /// the fill image, so an empty bar draws nothing. Anything up to 0.05, negatives included,
        /// shows as 0.05 with the fill visible, so 1 of 30 (about 0.033) still draws a small
        /// sliver. Anything above 1 is clamped to 1, so 7 of 5 shows a full bar.
        /// </summary>
        public float progress
        {
            set
            {
                // Set first so that the zero case, which sets no value of its own, leaves the bar
                // at 0. The other branches overwrite this value.
                _sliProgressBar.value = value;
                if (value == 0)
                {
                    _sliProgressBar.fillRect.gameObject.SetActive(false);
                }
                else if (value <= 0.05f)
                {
                    _sliProgressBar.fillRect.gameObject.SetActive(true);
                    _sliProgressBar.value = 0.05f;
                }
                else if (value > 1f)
                {
                    _sliProgressBar.fillRect.gameObject.SetActive(true);
                    _sliProgressBar.value = 1f;
                }
                else
                {
                    _sliProgressBar.fillRect.gameObject.SetActive(true);
                    _sliProgressBar.value = value;
                }
            }
        }

        /// <summary>
        /// Assigning a status redraws the whole cell; the getter only returns it. The button and
        /// banner states are set before the template lookup, so they update even when the lookup
        /// fails.
        /// </summary>
        public MissionStatus missionStatus
        {
            set
            {
                _missionStatus = value;

                this.isFinish = _missionStatus.isFinished;
                this.isGotReward = _missionStatus.isGotReward;

                MissionTemplateInfo missionTemplate = DailyMissionConfig.GetMissionTemplate(_missionStatus.missionID);

                // When no template matches the ID, the cell only logs a warning. Progress, texts,
                // reward and icon keep whatever the previous assignment left.
                if (missionTemplate != null)
                {
                    // For a top-X finish the bar is all or nothing: 1 when finished and 0
                    // otherwise. The text still shows progress against paraX, and the description
                    // format receives only paraX.
                    if(missionTemplate.missionType == EMissionType.finish_in_top_x_daily_solo_event)
                    {
                        this.progress = _missionStatus.isFinished ? 1 : 0;
                        _txtProgress.text = string.Format("{0}/{1}", this._missionStatus.progress, missionTemplate.paraX);
                        this._txtMissionDesc.text = string.Format(LocalizationManager.Get(missionTemplate.descrition), missionTemplate.paraX);
                    } else
                    {
                        // Multiplying by 1.0f first makes the division floating point, so progress
                        // 3 with paraX 5 gives 0.6 rather than the 0 of whole-number division. The
                        // progress setter then applies its floor and clamp.
                        this.progress = 1.0f * this._missionStatus.progress / missionTemplate.paraX;
                        _txtProgress.text = string.Format("{0}/{1}", this._missionStatus.progress, missionTemplate.paraX);
                        // 解析参数变量
						ItemType itemType = ItemTypeUtilty.GetType(missionTemplate.paraY);
                        string paramYValue = missionTemplate.paraY;
                        if (itemType == ItemType.Dobble)
                        {
                            paramYValue = DobbleDataManager.instance.GetCharacterProperty(missionTemplate.paraY).name;
                        }
                        else if (itemType == ItemType.Power)
                        {
                            paramYValue = DobbleDataManager.instance.GetSkillProperty(missionTemplate.paraY, 1).name;
                        }
                        this._txtMissionDesc.text = string.Format(LocalizationManager.Get(missionTemplate.descrition), missionTemplate.paraX, LocalizationManager.Get(paramYValue));
                    }
                    // The reward count and sprite come from the template's rewardItem, so a
                    // claimed mission keeps showing its reward, grayed by isGotReward.
                    this._txtRewardNum.text = missionTemplate.rewardItem.count.ToString();
                    _imgRewardIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetIcon(missionTemplate.rewardItem);
                    SetMissionIcon(this.uiControlMissionIcon, missionTemplate.missionType, missionTemplate.titleIcon);
                }
                else
                {
                    Debug.LogWarning("[DailyMission]not find template info");
                }
            }
           
            get
            {
                return _missionStatus;
            }

        }

        /// <summary>
        /// Registers the claim handler once per cell. The listener stays for the cell's lifetime,
        /// so later status assignments need not add it again.
        /// </summary>
        private void Start()
        {
            _btnClaim.onClick.AddListener(OnClickClaim);
        }
        
        /// <summary>
        /// Styles the mission icon by type. Each call first shows the background and recenters the
        /// icon, because a cell may be reassigned to a different mission type. Icon size is not
        /// reset, so a type whose case sets no size keeps the size left by the previous assignment
        /// or the prefab. Every case except NA loads a background sprite and size, then asks
        /// DailyMissonController.GetMissionIcon for the icon sprite.
        /// </summary>
        private void SetMissionIcon(UIControlMissionIcon uicontrolMissionIcon, EMissionType type, string titleICon)
        {
            uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
            uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = Vector2.zero;
            switch (type)
            {
                // NA, like any type without a case, leaves both images as they were, apart from
                // the reset above.
                case EMissionType.NA:
                    break;
                // Card-framed look: CARD_BG at CARD_BG_SIZE, with the icon raised to DOBBLE_POS.
                // play_x_types_dobbles and wake_dobble_x_time use the same settings.
                case EMissionType.win_x_time_with_y_dobble:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = DOBBLE_POS;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                // This case, play_x_revenge_matches, win_x_times_in_row and reach_x_arena all use
                // the blank background with the icon at ARENA_ICON_SIZE.
                case EMissionType.win_x_arena_matches:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = ARENA_ICON_SIZE;
                    break;
                case EMissionType.play_x_revenge_matches:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = ARENA_ICON_SIZE;
                    break;
                case EMissionType.win_x_times_in_row:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = ARENA_ICON_SIZE;
                    break;
                // Same blank background, but with the icon at COMBO_ICON_SIZE.
                case EMissionType.make_x_time_y_combo:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = COMBO_ICON_SIZE;
                    break;
                case EMissionType.open_x_time_y_box:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    // Only the icon named shop_freebox_icon gets FREE_BOX_SIZE; any other box icon
                    // gets ARENA_BOX_SIZE.
                    if (titleICon == "shop_freebox_icon")
                    {
                        uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = FREE_BOX_SIZE;
                    }
                    else
                    {
                        uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = ARENA_BOX_SIZE;
                    }
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                // Both daily solo event types size the icon to EVENT_ICON_SIZE and shift it by
                // EVENT_ICON_POS, replacing the recentering at the top.
                case EMissionType.play_x_times_daily_solo_event:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = EVENT_ICON_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = EVENT_ICON_POS;
                    break;
                // The purchase types set only the background, so the icon keeps its previous size.
                case EMissionType.make_x_purchase_with_real_money:
                    uicontrolMissionIcon._imgCardBg.sprite =
                         RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.make_x_purchase_with_gem:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.make_x_purchase_with_gold:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.finish_in_top_x_daily_solo_event:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = EVENT_ICON_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = EVENT_ICON_POS;
                    break;
                // Uses the card frame sprite at ARENA_BOX_SIZE and leaves the icon centered.
                // speed_up_arena_box_x_time is styled the same way.
                case EMissionType.win_x_boxes_in_arena:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                       RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = ARENA_BOX_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.win_x_times_with_y_stars:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.use_x_energy:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                // POWER_SIZE applies only to the icon; the background keeps the blank size.
                case EMissionType.win_x_time_with_y_bonus:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = POWER_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.play_x_types_dobbles:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = DOBBLE_POS;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.win_x_time_in_challenge:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.win_x_trophies:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.send_energy_to_friends:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.buy_x_cards:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.wake_dobble_x_time:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = DOBBLE_POS;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.speed_up_arena_box_x_time:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                         RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = ARENA_BOX_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.player_level_up_x_time:
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                // Blank background, but the icon is raised to DOBBLE_POS as in the card-framed
                // cases. use_x_time_dobble_power is styled the same way.
                case EMissionType.dobble_level_up_x_time:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite=
                   RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = DOBBLE_POS;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.bonus_level_up_x_time:
                    uicontrolMissionIcon._imgCardBg.sprite =
                       RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.match_x_symbols:
                    uicontrolMissionIcon._imgCardBg.sprite =
                       RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
                case EMissionType.reach_x_arena:
                    uicontrolMissionIcon._imgCardBg.sprite =
                      RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    uicontrolMissionIcon._imgIcon.rectTransform.sizeDelta = ARENA_ICON_SIZE;
                    break;
                case EMissionType.use_x_time_dobble_power:
                    uicontrolMissionIcon._imgCardBg.gameObject.SetActive(true);
                    uicontrolMissionIcon._imgCardBg.sprite =
                        RewardItemUtil.instance.dailyMissionLocalIcon[CARD_BLANK_BG];
                    uicontrolMissionIcon._imgCardBg.rectTransform.sizeDelta = BLANK_CARD_BG_SIZE;
                    uicontrolMissionIcon._imgIcon.rectTransform.anchoredPosition = DOBBLE_POS;
                    uicontrolMissionIcon._imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetMissionIcon(type, titleICon);
                    break;
            }
        }

        /// <summary>
        /// Sends a claim only for a finished mission whose reward has not been taken, passing the
        /// reward icon's world position along with the ID. The button is then made unclickable, so
        /// further taps do nothing. It becomes clickable again only when a status with isFinished
        /// true is assigned.
        /// </summary>
        private void OnClickClaim()
        {
            if (_missionStatus.isFinished && !_missionStatus.isGotReward)
            {
                MonoSingleton<DailyMissonController>.instance.GetReward(_missionStatus.missionID, this._imgRewardIcon.transform.position);
                this._btnClaim.interactable = false;
			}
		}


	}
}
