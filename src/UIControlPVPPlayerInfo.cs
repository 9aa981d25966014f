/*
 * Fills an opponent panel from an AiPVPPlayerInfo: name, level, duel points, PvP wins, avatar,
 * dobble and power cards. Tapping the avatar opens the profile dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class UIControlPVPPlayerInfo : MonoBehaviour
{

	private const string DIALOG_PLAYER_PROFILE = "UIDialogProfile";

	[Header ("PlayerInfo")]
	[SerializeField]
	private Text _txtName;

	[SerializeField]
	private Image _imgAvatar;

	[SerializeField]
	private Text _txtLevel;

	[SerializeField]
	private Text _txtduelPoint;

	[SerializeField]
	private Text _txtWinPVP;

	[SerializeField]
	private Text _txtWinDuelPoint;

	[SerializeField]
	private Text _txtLoseDuelPoint;

	[Header ("Dobble")]
	[SerializeField]
	private Image _imgPlayerDobble;

	[SerializeField]
	private List<Image> _imgPlayerPowers;

	[SerializeField]
	private Text _txtPlayerDobbleLevel;

	[SerializeField]
	private List<Text> _txtPlayerPowerLevel;


	void Start ()
	{
		InputListener.Get (_imgAvatar.gameObject).onPointerClick += OnClickProfile;
	}

	void Update ()
	{
	}

	public void Init (AiPVPPlayerInfo info)
	{
		_txtName.text = info.nickName;
		_txtLevel.text = info.level.ToString ();
		_txtduelPoint.text = info.duelPoint.ToString ();
		_txtWinPVP.text = info.pvpwinning.ToString ();
		// Uses the default portrait when the icon asset cannot be loaded.
		_imgAvatar.sprite = ResourceManager.instance.GetAsset<Sprite>(info.icon,
				persistent: true,
				warningIfError:     true) ?? UserPortraitManager.instance.defaultPortrait;
		SetDobblePowerImg (info.dobbles, info.powers);
	}

	/// <summary>
	/// Each pass writes to the same image, so only the last dobble in the list is shown; an empty
	/// list hides it. Power slots are filled in order, each with the icon of its power's level-1
	/// power-up, and slots past the end of the list are hidden. _txtPlayerPowerLevel needs an entry
	/// for each slot that is shown.
	/// </summary>
	private void SetDobblePowerImg (List<DobbleInfo> dobbleID, List<PowerInfo> powerIDs)
	{
		_imgPlayerDobble.gameObject.SetActive (dobbleID.Count > 0);
		for (int i = 0; i < dobbleID.Count; i++) {
			var cardID = DobbleDataManager.instance.dobbleCharacterDictionary [dobbleID [i].id].icon;
			_imgPlayerDobble.sprite = RewardItemUtil.instance.CardIcon [cardID];
			_txtPlayerDobbleLevel.text = dobbleID [i].level.ToString ();
			_imgPlayerDobble.gameObject.SetActive (true);
		}
			
		for (int i = 0; i < _imgPlayerPowers.Count; i++) {
			
			if (i < powerIDs.Count) {
				var powerID = DobbleDataManager.instance.dobblePowerDictionary [powerIDs [i].id];
				var cardID1 = DobbleDataManager.instance.dobblePowerUpDictionary [new Skill_ID_Level (powerID, 1)].icon;
				_imgPlayerPowers [i].sprite = RewardItemUtil.instance.PowerIcon [cardID1];
				_txtPlayerPowerLevel [i].text = powerIDs [i].level.ToString ();
				_imgPlayerPowers [i].gameObject.SetActive (true);
			} else {
				_imgPlayerPowers [i].gameObject.SetActive (false);
			}
		}

	}

	/// <summary>
	/// The dialog is filled with the tournament's current defender info, not with the info passed
	/// to Init.
	/// </summary>
	void OnClickProfile (object obj, UnityEngine.EventSystems.PointerEventData eventdata)
	{
		var dialog = (UIDialogProfile)UIManager.instance.Open (DIALOG_PLAYER_PROFILE, null);
		dialog.Init (TournamentController.instance.curDefenderAiPlayerInfo);
	}
}
