/*
 * A Unity dialog for a lost duel that fills its widgets when a PVPBattleInfo is assigned to info.
 * The setter picks each side's fields by comparing attackerId with rivalId: the rivalId side feeds
 * the rival widgets, and the other side feeds the player widgets and the own dobble and power
 * slots. Reward texts are computed from the duel points of the side whose id equals the current
 * account. DobbleInBattle is initialised first because the own level lookups read from it. The OK
 * and rematch buttons play a sound and then raise events that carry this dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Dobble.Net;

public class UIDialogDuelResultLose : UIBase {
    // layout player info
    [Header("LayoutPlayerInfo")]
    [SerializeField] private RectTransform rtfPlayerInfo;
    /// <summary>
    /// Player-side texts. The setter fills them from the side that is not rivalId.
    /// </summary>
    [SerializeField] public Image _imgPlayerPortrait;
    [SerializeField] public Text _txtPlayerName;
    [SerializeField] public Text _txtPlayerAchievment;
    [SerializeField] public Text _txtPlayerLevel;
    [SerializeField] public Text _txtPlayerScore;

    // layout rival info
    [Space(5)]
    [SerializeField] public RectTransform rtfRivalInfo;
    [SerializeField] public Image _imgRivalPortrait;
    [SerializeField] public Text _txtRivalName;
    [SerializeField] public Text _txtRivalAchievment;
    [SerializeField] public Text _txtRivalLevel;
    [SerializeField] public Text _txtRivalScore;

    // layout dobble info
    [Header("LayoutDobbleInfo")]
    [SerializeField] private SpriteSet dobbleSpriteSet;
    [SerializeField] private SpriteSet powerSpriteSet;
    [SerializeField] private Image _imgOwnDobble;
    [SerializeField] private Text _txtOwnDobbleLevel;
    [SerializeField] private GameObject _goOwnDobbleLevel;
    /// <summary>
    /// Own and rival skill lists are indexed at 0 and 1, so each needs at least two entries.
    /// </summary>
    [SerializeField] private List<Image> _imgOwnSkills;
    [SerializeField] private List<Text> _txtOwnSkillLevels;
    [SerializeField] private List<GameObject> _goOwnSkillLevels;

    [SerializeField] private Image _imgRivalDobble;
    [SerializeField] private Text _txtRivalDobbleLevel;
    [SerializeField] private GameObject _gameObjRivalDobbleLevel;
    [SerializeField] private List<Image> _imgRivalSkills;
    [SerializeField] private List<Text> _txtRivalSkillLevels;
    [SerializeField] private List<GameObject> _gameObjRivalSkillLevels;

    // reward info
    [Space(10)]
    [Header("LayoutReward")]
    [SerializeField] public RectTransform _rtfReward;
    [SerializeField] public Text _txtDualPointLose;
    [SerializeField] public Text _txtGoldReward;

    // others
    [Space(10)]
    [Header("LayoutOthers")]
    [SerializeField] public Button _btnRematch;
    [SerializeField] public Button _btnOk;

    /// <summary>
    /// Handlers receive this dialog instance. Each event is raised only when it has a subscriber.
    /// </summary>
    public event Callback<UIDialogDuelResultLose> onClickOk;
    public event Callback<UIDialogDuelResultLose> onClickRematch;

    /// <summary>
    /// The last assigned battle. It may be null, and then no widget is touched.
    /// </summary>
    private PVPBattleInfo _info;

#region Override
    /// <summary>
    /// Listeners are added once, when the component wakes, so the buttons must be assigned in the
    /// inspector by then.
    /// </summary>
    private void Awake() {
        _btnRematch.onClick.AddListener(OnClickRematch);
        _btnOk.onClick.AddListener(OnClickOk);
    }
#endregion

    public PVPBattleInfo info {
        get { return _info; }
        // Assigning null returns before any widget changes, so the previous battle's contents stay
        // on screen.
        set {
            _info = value;
            if (_info == null) {
                return;
            }
            // init power and dobble in battle
            MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();

            // rival info
            _txtRivalName.text = _info.attackerId == _info.rivalId ? _info.attackerName : _info.defenderName;
            if (_info.attackerId == _info.rivalId) {
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.attackerPortrait) ??
                                           MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            } else {
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.defenderPortrait) ??
                                           MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            }

            // Despite their names, the personal* values come from the rivalId side and the rival*
            // values from the other side. For example, if attackerId equals rivalId, personalScore
            // is attackerScore and rivalScore is defenderScore.
            var personalDuelPoint = _info.attackerId == _info.rivalId ? _info.attackerDuelPoint : _info.defenderDuelPoint;
            var personalScore = _info.attackerId == _info.rivalId ? _info.attackerScore : _info.defenderScore;
            var rivalDuelPoint = _info.attackerId == _info.rivalId ? _info.defenderDuelPoint : _info.attackerDuelPoint;
            var rivalScore = _info.attackerId == _info.rivalId ? _info.defenderScore : _info.attackerScore;
            var rivalLevel = _info.attackerId == _info.rivalId ? _info.defenderLevel : _info.attackerLevel;
            var ownDobbles = _info.attackerId == _info.rivalId ? _info.defenderDobbles : _info.attackerDobbles;
            var ownPowers = _info.attackerId == _info.rivalId ? _info.defenderPowers : _info.attackerPowers;
            var targetDobbles = _info.attackerId == _info.rivalId ? _info.attackerDobbles : _info.defenderDobbles;
            var targetPowers = _info.attackerId == _info.rivalId ? _info.attackerPowers : _info.defenderPowers;
            var ownDobblesLevels = _info.attackerId == _info.rivalId ? _info.defenderDobblesLevel : _info.attackerDobblesLevel;
            var ownPowersLevels = _info.attackerId == _info.rivalId ? _info.defenderPowersLevel : _info.attackerPowersLevel;
            var targetDobblesLevels = _info.attackerId == _info.rivalId ? _info.attackerDobblesLevel : _info.defenderDobblesLevel;
            var targetPowersLevels = _info.attackerId == _info.rivalId ? _info.attackerPowersLevel : _info.defenderPowersLevel;

            // Everything below runs only when both scores are zero or more. For example, scores
            // 1200 and 0 pass, but a -1 on either side skips all player, reward, dobble and power
            // updates; only the rival name and portrait above have been set.
            var playerIsWinner = personalScore >= 0 && rivalScore >= 0;
            if (playerIsWinner) {
                _txtPlayerName.text = UserProfile.current.userInfo.nickname;
                _imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ??
                                            MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                _txtPlayerAchievment.text = rivalDuelPoint.ToString();
                _txtPlayerLevel.text = rivalLevel.ToString();
                // "{0:n0}" adds group separators and drops decimals, so 12345 becomes "12,345"
                // under a culture that uses commas.
                _txtPlayerScore.text = string.Format("{0:n0}", rivalScore);
                _txtRivalAchievment.text = personalDuelPoint.ToString();
                _txtRivalScore.text = string.Format("{0:n0}", personalScore);
          
                // The player's side is chosen here by the current account id, independently of
                // rivalId. The starting values are overwritten in both branches.
                var playerDuelPoint = info.attackerDuelPoint;
                var rivalDuelPoint1 = info.defenderDuelPoint;
                if (info.attackerId == UserProfile.current.account.id) {
                    playerDuelPoint = info.attackerDuelPoint;
                    rivalDuelPoint1 = info.defenderDuelPoint;
                } else {
                    playerDuelPoint = info.defenderDuelPoint;
                    rivalDuelPoint1 = info.attackerDuelPoint;
                }
                var goldReward = 0;
                // The duel point change uses both sides' points with a Lose result. Gold depends
                // on the arena that the player's duel points fall into.
                var dualPointReward = PVPFomula.GetArenaDuelPointReward(playerDuelPoint, rivalDuelPoint1, UIDialogDuelResult.EResult.Lose);
                goldReward = PVPFomula.GetArenaGoldReward(PVPDataManager.instance.GetArenaByDuelPoint(playerDuelPoint), UIDialogDuelResult.EResult.Lose);
                // The null checks let layouts without these texts work. The gold text is written
                // raw here, without the sign and colour that the goldReward setter applies.
                if (_txtDualPointLose != null) {
                    _txtDualPointLose.text = dualPointReward.ToString();
                }
                if (_txtGoldReward != null) {
                    _txtGoldReward.text = goldReward.ToString();
                }
            
                // own dobble
                if (ownDobbles != null && ownDobbles.Count > 0) {
                    var dobbleID = ownDobbles[0];
                    DobbleCharacterProperty dobbleProp = null;
                    if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(dobbleID, out dobbleProp)) {
                        _imgOwnDobble.gameObject.SetActive(true);
                        _goOwnDobbleLevel.gameObject.SetActive(true);
                        _imgOwnDobble.sprite = dobbleSpriteSet[dobbleProp.icon];
                        _txtOwnDobbleLevel.text = MonoSingleton<DobbleInBattle>.instance.FindCharacterSet(dobbleID).level.ToString();
                    }
                } else {
                    _imgOwnDobble.gameObject.SetActive(false);
                    _goOwnDobbleLevel.gameObject.SetActive(false);
                }
                // own power 1/2
                if (ownPowers != null) {
                    // There are two slots. A slot past the end of the list is hidden, and a null
                    // list leaves both slots untouched.
                    for (var i = 0; i < 2; ++i) {
                        if (i < ownPowers.Count) {
                            var powerId = 0;
                            // The list entry is mapped to a power id, which stays 0 if the lookup
                            // fails. The icon is then read from the entry keyed by that id at
                            // level 1.
                            MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(ownPowers[i], out powerId);
                            DobbleSkillProperty powerProp = null;
                            if (MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(powerId, 1), out powerProp)) {
                                _imgOwnSkills[i].gameObject.SetActive(true);
                                _goOwnSkillLevels[i].gameObject.SetActive(true);
                                _imgOwnSkills[i].sprite = powerSpriteSet[powerProp.icon];
                                _txtOwnSkillLevels[i].text = MonoSingleton<DobbleInBattle>.instance.FindSkillSet(powerId).level.ToString();
                            }
                        } else {
                            _imgOwnSkills[i].gameObject.SetActive(false);
                            _goOwnSkillLevels[i].gameObject.SetActive(false);
                        }
                    }
                }
                // target dobble
                if (targetDobbles != null && targetDobbles.Count > 0) {
                    var dobbleID = targetDobbles[0];
                    DobbleCharacterProperty dobbleProp = null;
                    if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(dobbleID, out dobbleProp)) {
                        _imgRivalDobble.gameObject.SetActive(true);
                        _imgRivalDobble.sprite = dobbleSpriteSet[dobbleProp.icon];
                        // Rival levels come from the battle info lists, not from DobbleInBattle.
                        // With an empty or null list, the level widget keeps its previous state.
                        if(targetDobblesLevels != null && targetDobblesLevels.Count > 0) {
                            _gameObjRivalDobbleLevel.gameObject.SetActive(true);
                            _txtRivalDobbleLevel.text = targetDobblesLevels[0].ToString();
                        }
                    }
                } else {
                    _imgRivalDobble.gameObject.SetActive(false);
                    _gameObjRivalDobbleLevel.gameObject.SetActive(false);
                }
                // target power 1/2
                if (targetPowers != null) {
                    for (var i = 0; i < 2; ++i) {
                        if (i < targetPowers.Count) {
                            var powerId = 0;
                            MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(targetPowers[i], out powerId);
                            DobbleSkillProperty powerProp = null;
                            if (MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(powerId, 1), out powerProp)) {
                                _imgRivalSkills[i].gameObject.SetActive(true);
                                _imgRivalSkills[i].sprite = powerSpriteSet[powerProp.icon];
                                // The level for slot i is shown only when the levels list has more
                                // than i entries.
                                if (targetPowersLevels != null && targetPowersLevels.Count > i) {
                                    _gameObjRivalSkillLevels[i].gameObject.SetActive(true);
                                    _txtRivalSkillLevels[i].text = targetPowersLevels[i].ToString();
                                }
                            }
                        } else {
                            _imgRivalSkills[i].gameObject.SetActive(false);
                            _gameObjRivalSkillLevels[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the value with a sign and a colour. For example, 25 becomes "+25" in green, -10
    /// becomes "-10" in red, and 0 becomes "0" in black.
    /// </summary>
    public int goldReward {
        set {
            if(value < 0) {
                _txtGoldReward.text = string.Format("{0}", value);
                _txtGoldReward.color = Color.red;
            } else if(value > 0) {
                _txtGoldReward.text = string.Format("+{0}", value);
                _txtGoldReward.color = Color.green;
            } else {
                _txtGoldReward.text = string.Format("{0}", value);
                _txtGoldReward.color = Color.black;
            }
        }
    }

    /// <summary>
    /// The sound plays before the event, so it is heard even with no subscriber.
    /// </summary>
    private void OnClickRematch() {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        if (onClickRematch != null) {
            onClickRematch(this);
        }
    }
    private void OnClickClose() {
        AudioManager.Instance.PlaySFX("SFX_Back", 1, false);
        if (onClickOk != null) {
            onClickOk(this);
        }
    }
    /// <summary>
    /// Raises the same onClickOk event, with the OK sound.
    /// </summary>
    private void OnClickOk() {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1, false);
        if (onClickOk != null) {
            onClickOk(this);
        }
    }
}
