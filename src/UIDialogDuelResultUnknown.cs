/*
 * Fills a duel-result dialog from a PVPBattleInfo when its info property is assigned, and passes
 * button clicks on to subscribers. Setting info resets the DobbleInBattle singleton. It then
 * chooses attacker or defender fields by testing whether attackerId equals rivalId, and fills the
 * name, portrait, duel point, level and score texts. It also shows the first dobble and up to two
 * power icons, whose levels come from DobbleDataManager and DobbleInBattle. The buttons are wired
 * once in Awake; Ok and Rematch each play a sound and then raise onClickOk or onClickRematch with
 * this dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDialogDuelResultUnknown : UIBase {
	[SerializeField][Header("LayoutPlayerInfo")]
	private RectTransform rtfPlayerInfo;
	[SerializeField]
	public Image _imgPlayerPortrait;
	[SerializeField]
	public Text _txtPlayerName;
	[SerializeField]
	public Text _txtPlayerAchievment;
	[SerializeField]
	public Text _txtPlayerLevel;
	[SerializeField]
	public Text _txtPlayerScore;
	
	[SerializeField][Space(5)]
	public RectTransform rtfRivalInfo;
	[SerializeField]
	public Image _imgRivalPortrait;
	[SerializeField]
	public Text _txtRivalName;
	[SerializeField]
	public Text _txtRivalAchievment;
	[SerializeField]
	public Text _txtRivalLevel;
	
	[SerializeField][Header("LayoutDobbleInfo")]
	private SpriteSet dobbleSpriteSet;
	[SerializeField]
	private SpriteSet powerSpriteSet;
	[SerializeField]
	private Image _imgOwnDobble;
	[SerializeField]
	private Text _txtOwnDobbleLevel;
	[SerializeField]
	private GameObject _gameObjOwnDobbleLevel;
	[SerializeField]
	private List<Image> _imgOwnSkills;
	[SerializeField]
	private List<Text> _txtOwnSkillLevels;
	[SerializeField]
	private List<GameObject> _gameObjOwnSkillLevels;
	
	[SerializeField][Header("LayoutOthers")][Space(10)]
	public Button _btnRematch;
	[SerializeField]
	public Button _btnOk;

	private PVPBattleInfo _info;

	#region Callback Related
	/// <summary>
	/// Raised by both OnClickOk and OnClickClose with this dialog as the argument, so a subscriber
	/// cannot tell which of the two handlers fired.
	/// </summary>
	public event Callback<UIDialogDuelResultUnknown> onClickOk;
	public event Callback<UIDialogDuelResultUnknown> onClickRematch;
	
	#endregion Callback Related

	/// <summary>
	/// Awake runs once per object, so re-enabling the dialog does not add duplicate listeners; both
	/// buttons must be assigned in the inspector or this throws.
	/// </summary>
	private void Awake () {
		_btnRematch.onClick.AddListener(OnClickRematch);
		_btnOk.onClick.AddListener(OnClickOk);
	}

	public PVPBattleInfo info{
		get{ return _info; }
		set{
			_info = value;
			// Assigning null stores it and returns early, so every text and image keeps whatever
			// the previous assignment put there.
			if(_info == null){ return;}
			
			//dobble 초기화
			DobbleInBattle _DobbleInBattle = MonoSingleton<DobbleInBattle>.instance;
			// The reset has to come before the FindCharacterSet and FindSkillSet lookups further
			// down, which read levels from this singleton.
			_DobbleInBattle.InitDobbleInBattle();
			
			//rival info
			_txtRivalName.text = _info.attackerId == _info.rivalId ? _info.attackerName : _info.defenderName;
			
			if (_info.attackerId == _info.rivalId)
			{
				// If GetAsset returns null for the portrait id, the shared default portrait is
				// used instead.
				_imgRivalPortrait.sprite = (MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.attackerPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait);
			}
			else
			{
				_imgRivalPortrait.sprite = (MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.defenderPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait);
			}
			
			// Each ternary below repeats the same test; for example, when the rival attacked,
			// owndp is attackerDuelPoint and rivaldp is defenderDuelPoint.
			int owndp = _info.attackerId == _info.rivalId  ? _info.attackerDuelPoint : _info.defenderDuelPoint;
			int ownscore = _info.attackerId == _info.rivalId ? _info.attackerScore : _info.defenderScore;
			
			int rivaldp = _info.attackerId == _info.rivalId  ? _info.defenderDuelPoint : _info.attackerDuelPoint;
			int rivalscore = _info.attackerId == _info.rivalId ? _info.defenderScore : _info.attackerScore;
			
			int ownLevel = _info.attackerId == _info.rivalId  ? _info.defenderLevel : _info.attackerLevel;
			
			var rivalDobble = _info.attackerId == _info.rivalId ? _info.defenderDobbles : _info.attackerDobbles;
			var rivalSkill = _info.attackerId == _info.rivalId ? _info.defenderPowers : _info.attackerPowers;
			var myDobble = _info.attackerId == _info.rivalId ? _info.attackerDobbles : _info.defenderDobbles;
			var mySkill = _info.attackerId == _info.rivalId ? _info.attackerPowers : _info.defenderPowers;
			var rivalDobbleLevels = _info.attackerId == _info.rivalId ? _info.defenderDobblesLevel : _info.attackerDobblesLevel;
			var rivalSkillLevels = _info.attackerId == _info.rivalId ? _info.defenderPowersLevel : _info.attackerPowersLevel;
			var myDobbleLevels = _info.attackerId == _info.rivalId ? _info.attackerDobblesLevel : _info.defenderDobblesLevel;
			var mySkillLevels = _info.attackerId == _info.rivalId ? _info.attackerPowersLevel : _info.defenderPowersLevel;
			
			bool userWin = (ownscore >= 0 && rivalscore >= 0) ? true : false;
			
			//user info
			_txtPlayerName.text = UserProfile.current.userInfo.nickname;
			_imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
			_txtPlayerAchievment.text = rivaldp.ToString();
			_txtPlayerLevel.text = ownLevel.ToString();
			// The "{0:n0}" format adds group separators and drops decimals, so 12345 shows as
			// "12,345" under an English culture.
			_txtPlayerScore.text = string.Format("{0:n0}", rivalscore);
			
			_txtRivalAchievment.text = owndp.ToString();

			//user dobble info
			if(rivalDobble != null && rivalDobble.Count > 0)
			{
				// Only the first model in the list is shown. If that model is missing from
				// dobbleCharacterDictionary, the image and level keep their earlier active state
				// and content.
				string ownDobbleModel = rivalDobble[0];
				DobbleCharacterProperty dobbleProperty = null;
				if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(ownDobbleModel, out dobbleProperty)) 
				{
					_imgOwnDobble.gameObject.SetActive(true);
					_gameObjOwnDobbleLevel.gameObject.SetActive(true);
					_imgOwnDobble.sprite = dobbleSpriteSet[dobbleProperty.icon];
					// The level comes from DobbleInBattle, which was just reset above, and not
					// from the level lists picked earlier.
					_txtOwnDobbleLevel.text = _DobbleInBattle.FindCharacterSet(ownDobbleModel).level.ToString();
				}	
			}
			else
			{
				_imgOwnDobble.gameObject.SetActive(false);
				_gameObjOwnDobbleLevel.gameObject.SetActive(false);
			}

			//user power info
			if (rivalSkill != null)
			{
				// Exactly two slots are filled, so each of the three slot lists needs at least two
				// entries. Slots past rivalSkill.Count are hidden; one power fills slot 0 and
				// hides slot 1. A null list leaves both slots unchanged.
				for (int i = 0; i < 2; ++i) {
					if (i < rivalSkill.Count) 
					{
						int skillNum = 0;

						// If the power name is not found, skillNum stays 0 and id 0 is looked up
						// next.
						MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(rivalSkill[i], out skillNum);
						
						DobbleSkillProperty skillUpNextProperty = null;
						// The icon always comes from the level-1 entry of the power, keyed as
						// Skill_ID_Level(skillNum, 1). A miss leaves that slot as it was.
						if (MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(skillNum, 1), out skillUpNextProperty)) 
						{
							_imgOwnSkills[i].gameObject.SetActive(true);
							_gameObjOwnSkillLevels[i].gameObject.SetActive(true);
							_imgOwnSkills[i].sprite = powerSpriteSet[skillUpNextProperty.icon];
							_txtOwnSkillLevels[i].text = _DobbleInBattle.FindSkillSet(skillNum).level.ToString();
						}
					}
					else 
					{
						_imgOwnSkills[i].gameObject.SetActive(false);
						_gameObjOwnSkillLevels[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	#region Button Events
	/// <summary>
	/// The null check lets the dialog work with no subscriber; the sound plays before any handler
	/// runs.
	/// </summary>
	private void OnClickRematch ()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

		if (onClickRematch != null) {
			onClickRematch(this);
		}
	}

	private void OnClickClose ()
	{
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);

		if (onClickOk != null) {
			onClickOk(this);
		}
	}

	private void OnClickOk ()
	{
		AudioManager.Instance.PlaySFX("SFX_Ok", 1f, false);

		if (onClickOk != null) {
			onClickOk(this);
		}
	}

	#endregion Button Events
}
