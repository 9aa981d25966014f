/*
 * Shows one reward item, with its icon and count, sized by item type, and greys it once isGot is
 * set. SetData resets isGot to false first, so a reused cell always starts in the light, not-got
 * look.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlTopRewardCell : MonoBehaviour
{

	public RectTransform _rtfReward;

	public Image _imgCardBg;

	public Image _imgReward;

	public Text _txtRewardNum;

	public Image _imgCheck;

	[SerializeField]
	private Sprite _spLightBg;

	[SerializeField]
	private Sprite _spNormalBg;

	private bool _isGot;

	/// <summary>
	/// GetComponentsInChildren includes the Image on _rtfReward itself, so the background is tinted
	/// as well, and its sprite is then swapped: the normal sprite when got, the light one
	/// otherwise.
	/// </summary>
	public bool isGot {
		get{ return _isGot; }
		set {
			_isGot = value;
			if (_isGot) {
				_txtRewardNum.color = Color.grey;
				foreach (var item in _rtfReward.GetComponentsInChildren<Image>()) {
					item.color = Color.grey;
				}
				_rtfReward.GetComponent<Image>().sprite = _spNormalBg;
			} else {
				_txtRewardNum.color = Color.white;
				foreach (var item in _rtfReward.GetComponentsInChildren<Image>()) {
					item.color = Color.white;
				}
				_rtfReward.GetComponent<Image>().sprite = _spLightBg;
			}
		}
	}

	private ItemInfo m_ItemInfo;

	public ItemInfo itemInfo {
		get{ return m_ItemInfo; }
	}

	public void SetData (ItemInfo itemInfo)
	{
		isGot = false;
		this.m_ItemInfo = itemInfo;
		_imgReward.sprite = DailyMissonController.instance.GetIcon (itemInfo);
		switch (itemInfo.type) {
		case ItemType.Gold:
			_rtfReward.gameObject.SetActive (true);
			// n0 adds group separators and no decimals: 12500 shows as "x 12,500" under an English
			// culture.
			_txtRewardNum.text = string.Format("x {0:n0}",itemInfo.count);
			_imgReward.rectTransform.sizeDelta = new Vector2 (77, 77);
			break;
		case ItemType.Gem:
			_rtfReward.gameObject.SetActive (true);
			_txtRewardNum.text = string.Format("x {0:n0}",itemInfo.count);
			_imgReward.rectTransform.sizeDelta = new Vector2 (77, 77);
			break;
		case ItemType.DobbleCard:
			_rtfReward.gameObject.SetActive (true);
			_txtRewardNum.text = string.Format("x {0:n0}",itemInfo.count);
			_imgReward.rectTransform.sizeDelta = new Vector2 (86, 86);
			_imgReward.rectTransform.anchoredPosition = new Vector2 (0, -1.24f);
			break;
		case ItemType.PowerCard:
			_rtfReward.gameObject.SetActive (true);
			_txtRewardNum.text = string.Format("x {0:n0}",itemInfo.count);
			_imgReward.rectTransform.sizeDelta = new Vector2 (58, 58);
			break;
		case ItemType.UnlimitEnergy:
			_rtfReward.gameObject.SetActive (true);
			// The unlimited energy count is shown as a duration by CDFormatStr, the same formatter
			// the countdown timers use.
			string temp = TimeManager.instance.CDFormatStr (itemInfo.count);
			_txtRewardNum.text = string.Format ("x {0}", temp);
			_imgReward.rectTransform.sizeDelta = new Vector2 (58, 58);
			_imgReward.rectTransform.anchoredPosition = new Vector2 (-2.6f, -4.2f);
			break;
		case ItemType.Energy:
			_rtfReward.gameObject.SetActive (true);
			_txtRewardNum.text = string.Format ("x {0}", itemInfo.count);
			_imgReward.rectTransform.sizeDelta = new Vector2 (75, 75);
			_imgReward.rectTransform.anchoredPosition = new Vector2 (0, 3.1f);
			break;
		// Any other type leaves the text, visibility and size set by earlier calls.
		default:
			break;
		}
	}
}
