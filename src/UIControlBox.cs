/*
 * Animates the opening of one box. Init stores the EBoxType and shows either the normal or the
 * battle box model. It binds the animator and five image layers from that model, paints the type's
 * sprites and records the opening in the daily missions. StartOpenBox then runs a coroutine that
 * fires the matching animator trigger, plays the open VFX and, two seconds later, the light VFX.
 * Both steps share curType, _animator and the image fields, so Init must run before StartOpenBox.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlBox : MonoBehaviour
{
	/// <summary>
	/// The value picks the model in SwitchToBox, and the sprite list, mission key and animator
	/// trigger in Init and OpenBoxFlow; BattleBox_Common matches none of SwitchToBox's cases.
	/// </summary>
	public enum EBoxType
	{
		Normal,
		Copper,
		Silver,
		Gold,
		BattleBox_Common,
		BattleSmall,
		BattleBig,
		BattleGient,
		Free
	}

	[SerializeField]
	private RectTransform _rtfRoot;

	[SerializeField]
	private RectTransform _rtfNormalbox;

	[SerializeField]
	private RectTransform _rtfBattleBox;

	/// <summary>
	/// Not serialized; only SwitchToBox assigns it, to the Animator on whichever box model it
	/// activates, so OpenBoxFlow relies on Init having run.
	/// </summary>
	private Animator _animator;

	[SerializeField]
	private GameObject _goOpenBoxVFX;

	[SerializeField]
	private GameObject _goLightVFX;

	[SerializeField]
	private GameObject _goContinueOpenVFX;

	[SerializeField]
	private GameObject _goUnLockVFX;

	/// <summary>
	/// These five image fields are serialized, but SwitchToBox rebinds them by child name on each
	/// call, so inspector values only last until the first handled Init.
	/// </summary>
	[SerializeField]
	private Image _imgBoxTop1;

	[SerializeField]
	private Image _imgBoxTop2;

	[SerializeField]
	private Image _imgBoxTop3;

	[SerializeField]
	private Image _imgBoxTop4;

	[SerializeField]
	private Image _imgBoxBottom;

	/// <summary>
	/// Init reads every sprite list at indices 0 to 4 (four top layers, then the bottom), so each
	/// list needs at least five entries or Init throws.
	/// </summary>
	[SerializeField]
	private List<Sprite> _spListGoldBox;

	[SerializeField]
	private List<Sprite> _spListSilverBox;

	[SerializeField]
	private List<Sprite> _spListCopperBox;

	[SerializeField]
	private List<Sprite> _spListNormalBox;

	[SerializeField]
	private List<Sprite> _spListFreeBox;

	[SerializeField]
	private List<Sprite> _spListBattleSmallBox;

	[SerializeField]
	private List<Sprite> _spListBattleBigBox;

	[SerializeField]
	private List<Sprite> _spListBattleGientBox;

	/// <summary>
	/// Init sets this before calling SwitchToBox; the battle branch of SwitchToBox and all of
	/// OpenBoxFlow read it instead of an argument.
	/// </summary>
	private EBoxType curType;

	private void Start()
	{
	}

	/// <summary>
	/// Shows one of the two box models and points the animator and image fields at its children,
	/// which must be named box_top, box_top_2, box_top_3, box_top_4 and box_bottom.
	/// </summary>
	private void SwitchToBox(EBoxType type)
	{
		switch (type)
		{
		case EBoxType.Normal:
		case EBoxType.Copper:
		case EBoxType.Silver:
		case EBoxType.Gold:
		case EBoxType.Free:
			// Light VFX stays hidden until OpenBoxFlow enables it, and sits at a fixed offset for
			// the normal model.
			_goLightVFX.SetActive(false);
			_goLightVFX.transform.localPosition = new Vector3(-5f, 62.8f, 0f);
			_rtfNormalbox.gameObject.SetActive(true);
			_rtfBattleBox.gameObject.SetActive(false);
			_animator = _rtfNormalbox.GetComponent<Animator>();
			_imgBoxTop1 = _rtfNormalbox.Find("box_top").GetComponent<Image>();
			_imgBoxTop2 = _rtfNormalbox.Find("box_top_2").GetComponent<Image>();
			_imgBoxTop3 = _rtfNormalbox.Find("box_top_3").GetComponent<Image>();
			_imgBoxTop4 = _rtfNormalbox.Find("box_top_4").GetComponent<Image>();
			_imgBoxBottom = _rtfNormalbox.Find("box_bottom").GetComponent<Image>();
			break;
		case EBoxType.BattleSmall:
		case EBoxType.BattleBig:
		case EBoxType.BattleGient:
			_goLightVFX.SetActive(false);
			// Root is reset to the origin first, so a previous Gient offset of 50 on y does not
			// carry over to a smaller battle box.
			_rtfRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
			// Branches on curType, not on the type argument, so positions depend on Init having
			// stored the type already; BattleBig takes the else branch with the light at y 99.56.
			if (curType == EBoxType.BattleSmall)
			{
				_goLightVFX.transform.localPosition = new Vector3(-5f, 83.07f, 0f);
			}
			else if (curType == EBoxType.BattleGient)
			{
				_rtfRoot.transform.localPosition = new Vector3(0f, 50f, 0f);
				_goLightVFX.transform.localPosition = new Vector3(-13.21f, 160.4f, 0f);
				_goUnLockVFX.transform.localPosition = new Vector3(137f, -8f, 0f);
				_goUnLockVFX.transform.localEulerAngles = new Vector3(0f, -337.8f, 90f);
			}
			else
			{
				_goLightVFX.transform.localPosition = new Vector3(-5f, 99.56f, 0f);
			}
			// Unlock VFX is shown and played only here; the normal branch leaves it in whatever
			// state it had.
			_goUnLockVFX.SetActive(true);
			_goUnLockVFX.GetComponentInChildren<ParticleSystem>().Play(true);
			_rtfNormalbox.gameObject.SetActive(false);
			_rtfBattleBox.gameObject.SetActive(true);
			_animator = _rtfBattleBox.GetComponent<Animator>();
			_imgBoxTop1 = _rtfBattleBox.Find("box_top").GetComponent<Image>();
			_imgBoxTop2 = _rtfBattleBox.Find("box_top_2").GetComponent<Image>();
			_imgBoxTop3 = _rtfBattleBox.Find("box_top_3").GetComponent<Image>();
			_imgBoxTop4 = _rtfBattleBox.Find("box_top_4").GetComponent<Image>();
			_imgBoxBottom = _rtfBattleBox.Find("box_bottom").GetComponent<Image>();
			break;
		}
	}

	/// <summary>
	/// Coroutine started by StartOpenBox: fires the trigger for curType, starts the open VFX, and
	/// two seconds later swaps it for the light VFX.
	/// </summary>
	private IEnumerator OpenBoxFlow()
	{
		switch (curType)
		{
		case EBoxType.Normal:
			_animator.SetTrigger("OpenBox");
			break;
		case EBoxType.Copper:
			_animator.SetTrigger("OpenBoxBronze");
			break;
		case EBoxType.Silver:
			_animator.SetTrigger("OpenBoxSilver");
			break;
		case EBoxType.Gold:
			_animator.SetTrigger("OpenBoxPlatinum");
			break;
		case EBoxType.Free:
			_animator.SetTrigger("OpenFreeBox");
			break;
		case EBoxType.BattleSmall:
			_animator.SetTrigger("OpenSmallBox");
			break;
		case EBoxType.BattleBig:
			// Only BattleBig waits 0.1 seconds before its trigger, which also delays the open VFX,
			// so its light VFX appears after 2.1 seconds.
			yield return new WaitForSeconds(0.1f);
			_animator.SetTrigger("OpenBox");
			break;
		case EBoxType.BattleGient:
			_animator.SetTrigger("OpenGientBox");
			break;
		default:
			_animator.SetTrigger("OpenBox");
			break;
		}
		_goOpenBoxVFX.SetActive(true);
		_goOpenBoxVFX.GetComponentInChildren<ParticleSystem>().Play(true);
		// Stop(true) halts the open VFX and its child systems but leaves its GameObject active.
		yield return new WaitForSeconds(2f);
		_goLightVFX.SetActive(true);
		_goLightVFX.GetComponentInChildren<ParticleSystem>().Play(true);
		_goOpenBoxVFX.GetComponentInChildren<ParticleSystem>().Stop(true);
	}

	/// <summary>
	/// Needs a prior Init for curType and the animator; the coroutine stops if this GameObject is
	/// disabled.
	/// </summary>
	public void StartOpenBox()
	{
		StartCoroutine(OpenBoxFlow());
	}

	/// <summary>
	/// Stores the type, switches models, then applies the type's five sprites and reports one box
	/// opening to the daily missions under a per-type string key.
	/// </summary>
	public void Init(EBoxType type)
	{
		curType = type;
		SwitchToBox(type);
		// Only the first top layer is forced visible; the other layers keep their active state
		// from the prefab or earlier calls.
		_imgBoxTop1.gameObject.SetActive(true);
		// The same list instance goes to UpdateMission and then to the tournament task message,
		// which is shown straight after.
		List<string> taskList = new List<string>();
		switch (type)
		{
		case EBoxType.Normal:
			_imgBoxTop1.sprite = _spListNormalBox[0];
			_imgBoxTop2.sprite = _spListNormalBox[1];
			_imgBoxTop3.sprite = _spListNormalBox[2];
			_imgBoxTop4.sprite = _spListNormalBox[3];
			_imgBoxBottom.sprite = _spListNormalBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_STAR_BOX", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.Copper:
			_imgBoxTop1.sprite = _spListCopperBox[0];
			_imgBoxTop2.sprite = _spListCopperBox[1];
			_imgBoxTop3.sprite = _spListCopperBox[2];
			_imgBoxTop4.sprite = _spListCopperBox[3];
			_imgBoxBottom.sprite = _spListCopperBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_SHOP_BOX_1", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.Silver:
			_imgBoxTop1.sprite = _spListSilverBox[0];
			_imgBoxTop2.sprite = _spListSilverBox[1];
			_imgBoxTop3.sprite = _spListSilverBox[2];
			_imgBoxTop4.sprite = _spListSilverBox[3];
			_imgBoxBottom.sprite = _spListSilverBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_SHOP_BOX_2", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.Gold:
			_imgBoxTop1.sprite = _spListGoldBox[0];
			_imgBoxTop2.sprite = _spListGoldBox[1];
			_imgBoxTop3.sprite = _spListGoldBox[2];
			_imgBoxTop4.sprite = _spListGoldBox[3];
			_imgBoxBottom.sprite = _spListGoldBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_SHOP_BOX_3", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.BattleSmall:
			_imgBoxTop1.sprite = _spListBattleSmallBox[0];
			_imgBoxTop2.sprite = _spListBattleSmallBox[1];
			_imgBoxTop3.sprite = _spListBattleSmallBox[2];
			_imgBoxTop4.sprite = _spListBattleSmallBox[3];
			_imgBoxBottom.sprite = _spListBattleSmallBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_ARENABOX_SMALLBOX", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.BattleBig:
			_imgBoxTop1.sprite = _spListBattleBigBox[0];
			_imgBoxTop2.sprite = _spListBattleBigBox[1];
			_imgBoxTop3.sprite = _spListBattleBigBox[2];
			_imgBoxTop4.sprite = _spListBattleBigBox[3];
			_imgBoxBottom.sprite = _spListBattleBigBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_ARENABOX_BIGBOX", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.BattleGient:
			_imgBoxTop1.sprite = _spListBattleGientBox[0];
			_imgBoxTop2.sprite = _spListBattleGientBox[1];
			_imgBoxTop3.sprite = _spListBattleGientBox[2];
			_imgBoxTop4.sprite = _spListBattleGientBox[3];
			_imgBoxBottom.sprite = _spListBattleGientBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_ARENABOX_GIANTBOX", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		case EBoxType.Free:
			_imgBoxTop1.sprite = _spListFreeBox[0];
			_imgBoxTop2.sprite = _spListFreeBox[1];
			_imgBoxTop3.sprite = _spListFreeBox[2];
			_imgBoxTop4.sprite = _spListFreeBox[3];
			_imgBoxBottom.sprite = _spListFreeBox[4];
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.open_x_time_y_box, DailyMissonController.ECompareType.None, 0, "LOC_SHOP_FREEBOX", 1, taskList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(taskList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
			break;
		// Reached by BattleBox_Common or any value outside the enum: uses the Free sprites and
		// updates no mission, on images bound by an earlier Init or the inspector.
		default:
			_imgBoxTop1.sprite = _spListFreeBox[0];
			_imgBoxTop2.sprite = _spListFreeBox[1];
			_imgBoxTop3.sprite = _spListFreeBox[2];
			_imgBoxTop4.sprite = _spListFreeBox[3];
			_imgBoxBottom.sprite = _spListFreeBox[4];
			break;
		}
	}
}
