/*
 * Runs the screen where the player picks one character and up to two powers for battle. On enable
 * it waits for DobbleInBattle data, builds entries from the activated characters and the
 * selectable skills, puts already-equipped ones into the selected slots, and then scrolls to the
 * chosen section. Click handlers keep currCharacterChoice, currPowerChoice, the slot widgets and
 * the counters in step, and UpdatePowerList decides which entries are clickable. Going back writes
 * the choice into dobbleInBattleEquiped, raises onSelectDataRefresh, destroys the generated
 * entries and closes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISceneSelectPower : UIBase
{
	/// <summary>
	/// Selects which section ChangeMainContentPos scrolls to once the lists are built.
	/// </summary>
	public enum EScrollPos
	{
		CHARACTER,
		POWER
	}

	private UISceneSelectPower.EScrollPos _pos;

	[Header("RectTransform Control")]
	[SerializeField]
	private RectTransform _rtfTop;

	[SerializeField]
	private RectTransform _rtfPower;

	[SerializeField]
	private RectTransform _rtfCenter;

	[Header("Top")]
	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	[Header("Power")]
	private UIControlSelectedPowerEquip[] _selectedPowerList;

	[SerializeField]
	private UIControlSelectedCharacterEquip _selectedCharacter;

	[SerializeField]
	private Text _selectedDobbleName;

	[Header("Center")]
	[SerializeField]
	private Text _characterTitle;

	[SerializeField]
	private Text _powerTitle;

	[SerializeField]
	private RectTransform _mainContent;

	[SerializeField]
	private RectTransform _layoutDobbles;

	[SerializeField]
	private GameObject _characterContent;

	[SerializeField]
	private RectTransform _layoutPower;

	[SerializeField]
	private GameObject _powerContent;

	[SerializeField]
	private GameObject _characterItemPrefab;

	[SerializeField]
	private GameObject _powerItemPrefab;

	[Header("Bottom")]
	[SerializeField]
	private Button _btnBack;

	[SerializeField]
	[Header("Variable")]
	private DobbleInBattle _dobbleInBattle;

	/// <summary>
	/// These limits are set again on each enable, and currPowerChoice is sized from _maxPowerChose.
	/// </summary>
	private int _maxCharacterChose;

	private int _maxPowerChose;

	private List<GameObject> defaultChoiceList;

	private List<GameObject> characterList;

	private List<GameObject> powerList;

	private UIControlCharacterItemEquip currCharacterChoice;

	/// <summary>
	/// Indexed by slot; a cell stays null while that slot is empty.
	/// </summary>
	private UIControlPowerItemEquip[] currPowerChoice;

	/// <summary>
	/// Collects the sets built by OnConfirmChoice and is cleared in DestroyPage.
	/// </summary>
	private List<DobbleInBattleSet> dobbleInBattleSet;

	[HideInInspector]
	public SpriteSet characterSpriteSet;

	[HideInInspector]
	public SpriteSet powerSpriteSet;

	/// <summary>
	/// The slot that the next newly clicked power goes into. It alternates between 0 and 1 and is
	/// reset to 0 whenever no power is selected.
	/// </summary>
	private int currPowerSlot;

	private int selectedCharacterNum;

	private int selectedPowerNum;

	/// <summary>
	/// Stays false while entries are being generated, and ChangeMainContentPos waits for it.
	/// </summary>
	private bool isReady;

	public event Callback onSelectDataRefresh;

	public DobbleInBattle dobbleInBattle
	{
		get
		{
			return this._dobbleInBattle;
		}
	}

	private void Awake()
	{
		this._btnBack.onClick.AddListener(new UnityAction(this.OnClickBack));
		// The slot widgets are wired once here, so their handlers stay across disable and enable.
		// The list entries are wired each time they are generated.
		this._selectedCharacter.onSelectedCharacterClick += new UIControlSelectedCharacterEquip.OnSelectedCharacterClick(this.OnClickSelectedCharacter);
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
			this._selectedPowerList[i].onSelectedPowerClick += new UIControlSelectedPowerEquip.OnSelectedPowerClick(this.OnClickSelectedPower);
		}
	}

	private void OnEnable()
	{
		this._maxCharacterChose = 1;
		this._maxPowerChose = 2;
		this.defaultChoiceList = new List<GameObject>();
		this.characterList = new List<GameObject>();
		this.powerList = new List<GameObject>();
		this.currPowerChoice = new UIControlPowerItemEquip[this._maxPowerChose];
		this.dobbleInBattleSet = new List<DobbleInBattleSet>();
		base.StartCoroutine(this.GenerateUIList());
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDisable()
	{
		this.defaultChoiceList = null;
		this.characterList = null;
		this.powerList = null;
		this.currCharacterChoice = null;
		this.currPowerChoice = null;
		// Stopping coroutines halts a GenerateUIList or ChangeMainContentPos that is still
		// waiting. GenerateUIList recreates any list left null here.
		base.StopAllCoroutines();
	}

	/// <summary>
	/// Only ChangeMainContentPos reads this value, so a call made after the lists are built does
	/// not move the content until the page is generated again.
	/// </summary>
	public void SetContentPos(UISceneSelectPower.EScrollPos pos)
	{
		this._pos = pos;
	}

	private IEnumerator ChangeMainContentPos()
	{
		while (!this.isReady)
		{
			yield return 0;
		}
		// Two frames pass before sizeDelta is read, so the newly instantiated entries have gone
		// through layout.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		float y = 0f;
		switch (this._pos)
		{
		case UISceneSelectPower.EScrollPos.CHARACTER:
			y = 0f;
			break;
		case UISceneSelectPower.EScrollPos.POWER:
			// For example, with _layoutDobbles 400 high and spacing 20, y is 420, which moves the
			// content up past the character block so the power section sits at the top.
			y = this._layoutDobbles.sizeDelta.y + this._mainContent.GetComponent<VerticalLayoutGroup>().spacing;
			break;
		default:
			y = 0f;
			break;
		}
		Vector3 prePosition = this._mainContent.localPosition;
		this._mainContent.localPosition = new Vector3(prePosition.x, y, prePosition.z);
		yield break;
	}

	private IEnumerator GenerateUIList()
	{
		while (!this._dobbleInBattle.IsDataReady)
		{
			yield return 0;
		}
		// The slots and counters are cleared before generation, which fills them again from the
		// equipped flags in the data.
		this._selectedCharacter.data = null;
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
		}
		this.currPowerSlot = 0;
		this.selectedCharacterNum = 0;
		this.selectedPowerNum = 0;
		this.isReady = false;
		if (this.defaultChoiceList == null)
		{
			this.defaultChoiceList = new List<GameObject>();
		}
		if (this.characterList == null)
		{
			this.characterList = new List<GameObject>();
		}
		if (this.powerList == null)
		{
			this.powerList = new List<GameObject>();
		}
		this.GenerateCharacterUIList();
		this.GeneratePowerUIList();
		this.isReady = true;
		base.StartCoroutine(this.ChangeMainContentPos());
		yield break;
	}

	private void GenerateCharacterUIList()
	{
		this._selectedCharacter.characterSpriteSet = this.characterSpriteSet;
		for (int i = 0; i < this._dobbleInBattle.dobbleActivatedList.Count; i++)
		{
			GameObject item = UnityEngine.Object.Instantiate<GameObject>(this._characterItemPrefab);
			item.transform.SetParent(this._characterContent.transform);
			item.transform.localScale = Vector3.one;
			UIControlCharacterItemEquip characterItem = item.GetComponent<UIControlCharacterItemEquip>();
			characterItem.characterSpriteSet = this.characterSpriteSet;
			characterItem.data = this._dobbleInBattle.dobbleActivatedList[i];
			characterItem.onCharacterClick += new UIControlCharacterItemEquip.OnCharacterClick(this.OnClickCharacter);
			this.characterList.Add(item);
			// Each equipped character becomes the current choice and raises the count. With
			// several equipped, the last one found stays shown while the count includes them all.
			if (characterItem.data.isEquiped)
			{
				this.currCharacterChoice = characterItem;
				this._selectedCharacter.data = characterItem.data;
				this.selectedCharacterNum++;
			}
		}
		this.UpdateCharacterList();
	}

	private void UpdateCharacterList()
	{
	}

	private void GeneratePowerUIList()
	{
		UIControlSelectedPowerEquip[] selectedPowerList = this._selectedPowerList;
		for (int i = 0; i < selectedPowerList.Length; i++)
		{
			UIControlSelectedPowerEquip selectedPower = selectedPowerList[i];
			selectedPower.powerSpriteSet = this.powerSpriteSet;
		}
		for (int j = 0; j < this._dobbleInBattle.dobbleSkillList.Count; j++)
		{
			// Only skills with selectable equal to 1 get an entry; others never appear and cannot
			// be chosen.
			if (this._dobbleInBattle.dobbleSkillList[j].selectable == 1)
			{
				GameObject item = UnityEngine.Object.Instantiate<GameObject>(this._powerItemPrefab);
				item.transform.SetParent(this._powerContent.transform);
				item.transform.localScale = Vector3.one;
				UIControlPowerItemEquip powerItem = item.GetComponent<UIControlPowerItemEquip>();
				powerItem.powerSpriteSet = this.powerSpriteSet;
				powerItem.data = this._dobbleInBattle.dobbleSkillList[j];
				powerItem.onPowerClick += new UIControlPowerItemEquip.OnPowerClick(this.OnClickPower);
				this.powerList.Add(item);
				if (powerItem.data.isEquiped)
				{
					// An equipped power goes back to its stored slot, and the target becomes the
					// other slot: slot 0 gives a currPowerSlot of 1, and slot 1 gives 0.
					this.currPowerChoice[powerItem.data.equipedSlot] = powerItem;
					this._selectedPowerList[powerItem.data.equipedSlot].data = powerItem.data;
					this.currPowerSlot = powerItem.data.equipedSlot;
					this.currPowerSlot = (this.currPowerSlot + 1) % 2;
					this.selectedPowerNum++;
				}
			}
		}
		this.UpdatePowerList();
	}

	private void UpdatePowerList()
	{
		// With both slots filled, every entry is passed false and then the two chosen ones are
		// passed true, so only they stay clickable and can be removed. With fewer than two chosen,
		// all entries are passed true.
		if (this.selectedPowerNum > 1)
		{
			foreach (GameObject item in this.powerList)
			{
				item.GetComponent<UIControlPowerItemEquip>().disable = false;
			}
			UIControlPowerItemEquip[] choices = this.currPowerChoice;
			for (int i = 0; i < choices.Length; i++)
			{
				UIControlPowerItemEquip choice = choices[i];
				if (choice != null)
				{
					choice.disable = true;
				}
			}
		}
		else
		{
			foreach (GameObject powerItem in this.powerList)
			{
				powerItem.GetComponent<UIControlPowerItemEquip>().disable = true;
			}
		}
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
	}

	/// <summary>
	/// Destroys every generated entry and empties the slots and counters, so the next enable builds
	/// the page from scratch.
	/// </summary>
	private void DestroyPage()
	{
		foreach (GameObject choice in this.defaultChoiceList)
		{
			UnityEngine.Object.Destroy(choice);
		}
		foreach (GameObject character in this.characterList)
		{
			UnityEngine.Object.Destroy(character);
		}
		foreach (GameObject power in this.powerList)
		{
			UnityEngine.Object.Destroy(power);
		}
		this.defaultChoiceList.Clear();
		this.characterList.Clear();
		this.powerList.Clear();
		this.dobbleInBattleSet.Clear();
		this._selectedCharacter.data = null;
		for (int i = 0; i < this._selectedPowerList.Length; i++)
		{
			this._selectedPowerList[i].data = null;
		}
		this.selectedCharacterNum = 0;
		this.selectedPowerNum = 0;
		this.isReady = false;
	}

	public void OnConfirmChoice()
	{
		// With a character chosen, its own skills are added with slot -1 and each filled power
		// slot is added with its slot number, and the result replaces dobbleInBattleEquiped.
		// Without one, dobbleInBattleEquiped is only emptied. In both cases onSelectDataRefresh
		// fires.
		if (this.selectedCharacterNum > 0)
		{
			DobbleInBattleSet battleSet = new DobbleInBattleSet();
			battleSet.dobbleID = this._selectedCharacter.data.id;
			for (int i = 0; i < this._selectedCharacter.data.ownSkillID.Count; i++)
			{
				battleSet.skillIdSlotDic.Add(this._selectedCharacter.data.ownSkillID[i], -1);
			}
			for (int j = 0; j < this._maxPowerChose; j++)
			{
				if (this._selectedPowerList[j].data != null)
				{
					battleSet.skillIdSlotDic.Add(this._selectedPowerList[j].data.id, this._selectedPowerList[j].data.equipedSlot);
				}
			}
			this.dobbleInBattleSet.Add(battleSet);
			this.dobbleInBattle.dobbleInBattleEquiped.Clear();
			this.dobbleInBattle.dobbleInBattleEquiped.AddRange(this.dobbleInBattleSet);
			if (this.onSelectDataRefresh != null)
			{
				this.onSelectDataRefresh();
			}
		}
		else
		{
			this.dobbleInBattle.dobbleInBattleEquiped.Clear();
			if (this.onSelectDataRefresh != null)
			{
				this.onSelectDataRefresh();
			}
		}
	}

	public void OnClickBack()
	{
		AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
		// The confirm runs before DestroyPage because it reads the selected slots, which
		// DestroyPage empties.
		this.OnConfirmChoice();
		this.DestroyPage();
		base.StopAllCoroutines();
		MonoSingleton<UIManager>.instance.CloseTop();
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BACK);
	}

	private void OnClickCharacter(UIControlCharacterItemEquip character)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// There are three cases. Clicking the chosen character deselects it; clicking another with
		// none chosen selects it; otherwise the click replaces the current choice and the count
		// stays at 1.
		if (character.isEquiped)
		{
			if (this.currCharacterChoice != null)
			{
				character.isEquiped = false;
				this.currCharacterChoice = null;
				this._selectedCharacter.data = null;
				this.selectedCharacterNum--;
			}
		}
		else if (this.currCharacterChoice == null)
		{
			character.isEquiped = true;
			this.currCharacterChoice = character;
			this._selectedCharacter.data = character.data;
			this.selectedCharacterNum++;
		}
		else
		{
			character.isEquiped = true;
			this.currCharacterChoice.isEquiped = false;
			this.currCharacterChoice = character;
			this._selectedCharacter.data = character.data;
		}
		this.UpdateCharacterList();
	}

	private void OnClickPower(UIControlPowerItemEquip power)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// An equipped power leaves its slot, and the freed slot becomes the target for the next
		// pick.
		if (power.isEquiped)
		{
			if (this.currPowerChoice[power.equipedSlot] != null)
			{
				this.selectedPowerNum--;
				power.isEquiped = false;
				this.currPowerChoice[power.equipedSlot] = null;
				this._selectedPowerList[power.equipedSlot].data = null;
				this.currPowerSlot = power.equipedSlot;
				power.equipedSlot = -1;
			}
		}
		else if (this.currPowerChoice[this.currPowerSlot] == null)
		{
			this.selectedPowerNum++;
			power.isEquiped = true;
			power.equipedSlot = this.currPowerSlot;
			this.currPowerChoice[power.equipedSlot] = power;
			this._selectedPowerList[power.equipedSlot].data = power.data;
			this.currPowerSlot = (this.currPowerSlot + 1) % 2;
		}
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
		this.UpdatePowerList();
	}

	private void OnClickSelectedCharacter(UIControlSelectedCharacterEquip character)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// Emptying the character slot also unequips the list entry, which keeps both views in
		// step.
		if (this.currCharacterChoice != null)
		{
			this.selectedCharacterNum--;
			this.currCharacterChoice.isEquiped = false;
			this.currCharacterChoice = null;
			character.data = null;
		}
		this.UpdateCharacterList();
	}

	private void OnClickSelectedPower(UIControlSelectedPowerEquip power)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		// The slot index comes from the widget's own data, which is set because its button is only
		// clickable while filled. The matching list entry is unequipped and given slot -1, and the
		// freed slot becomes the next target.
		if (this.currPowerChoice[power.data.equipedSlot] != null)
		{
			this.selectedPowerNum--;
			this.currPowerChoice[power.data.equipedSlot].isEquiped = false;
			this.currPowerChoice[power.data.equipedSlot].equipedSlot = -1;
			this.currPowerChoice[power.data.equipedSlot] = null;
			this.currPowerSlot = power.data.equipedSlot;
			power.data = null;
		}
		this.currPowerSlot = ((this.selectedPowerNum != 0) ? this.currPowerSlot : 0);
		this.UpdatePowerList();
	}
}
