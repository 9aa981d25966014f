/*
 * Shows a reward dialog that lists rewards in fixed item slots. When OK is pressed, it plays each
 * pending box-opening scene in turn before closing. Show opens the dialog through UIManager, fills
 * it through Initialize and pops its root up from near-zero scale. Initialize copies the rewards
 * and box-open results and resets the box index that OnEscape, OnClickOk and RunGetRewards all
 * read. OnClickOk starts RunGetRewards while boxes remain; the coroutine queues unlocks on
 * UIDialogNewUnlocked's static lists, waits for each scene and the unlocked dialogs, then calls
 * OnClickOk again to fly the gem reward, invoke onClickOk and close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0414
public class UIDialogFacebookInvitationReward : UIBase
{
	[System.Serializable]
	public class UIItem
	{
		public GameObject item;
		public Image icon;
		public Text count;
		[System.NonSerialized]
		public object info;
	}

	public System.Action<UIDialogFacebookInvitationReward> onClickOk;

	[SerializeField] private GameObject _flyGemItem;
	[SerializeField] private List<UIItem> _uiItems;

	[SerializeField] private SpriteSet _itemIcons;

	[SerializeField] private Button _btnOk;

	[SerializeField] private RectTransform _rtfRoot;
	public RectTransform rtfRoot { get { return _rtfRoot; } }

	private List<Tuple<string, ItemInfo>> _items = new List<Tuple<string, ItemInfo>>();
	private List<Tuple<string, ItemInfo>> _boxItems = new List<Tuple<string, ItemInfo>>();
	private List<Tuple<List<string>, List<string>, List<ItemInfo>>> _openBoxInfos = new List<Tuple<List<string>, List<string>, List<ItemInfo>>>();
	private int _openBoxIndex = 0;

	/// <summary>
	/// The root starts at 0.01 on x and y, keeping its z, and tweens back to its prior scale over
	/// 0.5 after a 0.2 delay, so the dialog grows into view.
	/// </summary>
	public static UIDialogFacebookInvitationReward Show(IEnumerable<Tuple<string, ItemInfo>> rewards, IEnumerable<Tuple<List<string>, List<string>, List<ItemInfo>>> openBoxInfos = null)
	{
		UIDialogFacebookInvitationReward result = (UIDialogFacebookInvitationReward)UIManager.instance.Open("UIDialogFacebookInvitationReward");
		result.Initialize(rewards, openBoxInfos);
		Vector3 originalPos = result.rtfRoot.localScale;
		Vector3 newPos = new Vector3(0.01f, 0.01f, result.rtfRoot.localScale.z);
		result.rtfRoot.localScale = newPos;
		LeanTween.scale(result.rtfRoot.gameObject, originalPos, 0.5f).setEase(LeanTweenType.easeOutExpo).setDelay(0.2f);

		return result;
	}

	private void Awake()
	{
		_btnOk.onClick.AddListener(OnClickOk);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}
	protected override void OnEscape()
	{
        // The back key only closes the dialog once the box index has reached the end of the box
        // list; with boxes still pending, whether not started or mid-run, it is ignored.
        if (_openBoxIndex >= _openBoxInfos.Count)
        {
		    OnClickOk();
        }
	}

	public void Initialize(IEnumerable<Tuple<string, ItemInfo>> items, IEnumerable<Tuple<List<string>, List<string>, List<ItemInfo>>> openBoxInfos)
	{
		_items.Clear();
		_boxItems.Clear();
		_items.AddRange(items);
		_openBoxInfos.Clear();
		if (openBoxInfos != null)
		{
			_openBoxInfos.AddRange(openBoxInfos);
		}

		_openBoxIndex = 0;

		// Box rewards keep their order here, because RunGetRewards pairs the n-th box reward with
		// the n-th open-box entry to pick its opening style.
		for (int i = 0; i < _items.Count; i++)
		{
			if (_items[i].Item2.type == ItemType.Box)
			{
				_boxItems.Add(_items[i]);
			}
		}

		SetLayout();
	}

	private void SetLayout()
	{
		// Slots and items are matched by index: with 5 slots and 3 items, slots 0 to 2 are filled
		// and the next loop hides slots 3 and 4, while items past the slot count are not shown.
		for (int i = 0, max = Mathf.Min(_uiItems.Count, _items.Count); i < max; ++i)
		{
			UIItem uiItem = _uiItems[i];
			ItemInfo info = _items[i].Item2;
			uiItem.item.SetActive(true);
			uiItem.count.text = info.count.ToString();
			uiItem.icon.sprite = GetIcon(info);
		}

		for (int i = _items.Count; i < _uiItems.Count; ++i)
		{
			_uiItems[i].item.SetActive(false);
		}
	}

	private Sprite GetIcon(ItemInfo info)
	{
		Sprite result = null;
		// Returns null for item types not listed and for a box whose id has no entry in
		// rewardBoxInfos.
		switch (info.type)
		{
			case ItemType.Box:
				RewardBoxTemplateInfo rewardBoxTemplateInfo = null;
				if (GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(info.id, out rewardBoxTemplateInfo))
				{
					result = _itemIcons[rewardBoxTemplateInfo.icon];
				}
				break;
			case ItemType.Gold:
				result = _itemIcons["common_icon_monery"];
				break;
			case ItemType.Gem:
				result = _itemIcons["common_icon_diamond"];
				break;
			case ItemType.Energy:
				result = _itemIcons["common_icon_energy"];
				break;
			case ItemType.Experience:
				result = _itemIcons["common_icon_exp"];
				break;
		}

		return result;
	}

	private void OnClickOk()
	{
		// This branch is taken on the first press when box results exist; RunGetRewards calls back
		// here at its end with the index at the count, so the else branch runs then.
		if (_openBoxInfos.Count > 0 && _openBoxIndex < _openBoxInfos.Count)
		{
			StartCoroutine(RunGetRewards());
		}
		else
		{
			PlayGemAnimation();
			if (onClickOk != null)
			{
				onClickOk(this);
			}
			UIManager.instance.Close(this);
		}
	}

	private void PlayGemAnimation()
	{
		Tuple<string, ItemInfo> gemTuple = null;
		UIItem uiItem = null;
		// Only the first Gem reward is animated; its slot shares its index because SetLayout fills
		// slots in item order, and a gem past the last slot gets no animation.
		for (int i = 0; i < _items.Count; ++i)
		{
			if (_items[i].Item2.type == ItemType.Gem)
			{
				gemTuple = _items[i];
				if (i < _uiItems.Count)
				{
					uiItem = _uiItems[i];
				}
				break;
			}
		}

		if (gemTuple == null || uiItem == null)
		{
			return;
		}

		// The flying copy is parented under the fixed player-info UI and flies from the reward
		// slot to that UI's gem object, carrying the gem count.
		Vector3 gemPos = UIManager.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").GemGO.GetComponent<RectTransform>().position;

		GameObject obj = GameObject.Instantiate<GameObject>(_flyGemItem);
		obj.transform.SetParent(UIManager.instance.GetUIComponent<Transform>("UIFixedPlayerInfo"));
		UIFlyingItem flyingItem = obj.GetComponent<UIFlyingItem>();
		if (flyingItem != null)
		{
			flyingItem.FlyingWithoutReset(uiItem.item.transform.position, gemPos, gemTuple.Item2.count, 1.2f);
		}
	}

	public float flyNum = 10;
	private IEnumerator RunGetRewards()
	{
		// Resetting the index makes each run start from the first box.
		_openBoxIndex = 0;
		while (_openBoxIndex < _openBoxInfos.Count)
		{
			string boxid = string.Empty;
			string boxType = string.Empty;
			//default to normal box type
			UIControlBox.EBoxType _boxType = UIControlBox.EBoxType.Normal;
			// With fewer box rewards than open-box entries, boxid stays empty and the style stays
			// Normal; otherwise the box's boxOpenType string must name an EBoxType member, or
			// Enum.Parse throws.
			if (_boxItems.Count > _openBoxIndex) { boxid = _boxItems[_openBoxIndex].Item2.id; }
			if (!string.IsNullOrEmpty(boxid)) { boxType = GamePlayDataManager.instance.rewardBoxInfos[boxid].boxOpenType; }
			if (!string.IsNullOrEmpty(boxType)) { _boxType = (UIControlBox.EBoxType)System.Enum.Parse(typeof(UIControlBox.EBoxType), boxType); }

			List<string> dobbles = _openBoxInfos[_openBoxIndex].Item1;
			List<string> powers = _openBoxInfos[_openBoxIndex].Item2;
			List<ItemInfo> items = _openBoxInfos[_openBoxIndex].Item3;

			// Unlocked dobbles and powers from every box build up on the static queues and are
			// shown together after the last box.
			UIDialogNewUnlocked.newDobbles.AddRange(dobbles);
			UIDialogNewUnlocked.newPowers.AddRange(powers);

			AsyncHandle handle = new AsyncHandle();
			handle.Reset();
			UISceneOpenBox uiOpenBox = (UISceneOpenBox)UIManager.instance.Open("UISceneOpenBox");
            uiOpenBox.BoxType = UISceneOpenBox.EBoxType.DailyRewardBox;
			uiOpenBox.Init(items, _boxType);
			// The coroutine waits on the handle until the open-box scene closes and its onClose
			// marks the handle finished.
			uiOpenBox.onClose = x => handle.finished = true;
            yield return StartCoroutine(handle);

			_openBoxIndex++;
		}

		if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
		{
			UIManager.instance.Open("UIDialogNewUnlocked");

			// Polls each frame while UIManager reports a dialog of that name open; each unlocked
			// dialog opens the next before closing itself, so this waits through the whole chain.
			while (UIManager.instance.IsOpen("UIDialogNewUnlocked"))
			{
				yield return null;
			}
		}
		if (_openBoxIndex >= _openBoxInfos.Count)
		{
			OnClickOk();
		}
		yield return null;
	}

	private void OnDobbleUnlocked(EventBase eb)
	{
		// The event value must be a string; it is queued once, and duplicates are skipped.
		if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
			UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
	}

	private void OnPowerUnlocked(EventBase eb)
	{
		if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
			UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
		
	}
}
