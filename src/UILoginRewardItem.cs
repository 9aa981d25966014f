/*
 * Displays one login reward: an icon sized by item type, the amount, and a check mark. Assigning
 * LoginReward redraws the icon and amount. SetCheckState sets the target check state, and Update
 * moves the check's alpha toward that target every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoginRewardItem : MonoBehaviour
{
	[SerializeField]
	private Sprite spriteCoin;

	[SerializeField]
	private Sprite spriteGem;

	[SerializeField]
	private Sprite spriteBronzeBox;

	[SerializeField]
	private Sprite spriteSilverBox;

	[SerializeField]
	private Sprite spriteGoldBox;

	[SerializeField]
	private Image rewardCheck;

	[SerializeField]
	private Image _imgCardBg;

	[SerializeField]
	private Image rewardIcon;

	[SerializeField]
	private Text rewardAmount;

	[SerializeField]
	private GameObject rewardGlow;

	/// <summary>
	/// Target state that Update fades toward.
	/// </summary>
	private bool isChecked;

	/// <summary>
	/// Current check alpha, starting at 0.
	/// </summary>
	private float checkAlpha;

	private LoginRewardDataManager.LoginReward loginReward;

	public LoginRewardDataManager.LoginReward LoginReward
	{
		get
		{
			return loginReward;
		}
		set
		{
			loginReward = value;
			UpdateUI();
		}
	}

	private void UpdateUI()
	{
		// The icon size is fixed per item type; card types also turn on the card background.
		switch (ItemTypeUtilty.GetType(loginReward.ItemId))
		{
		case ItemType.Gold:
			rewardIcon.sprite = spriteCoin;
			rewardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(136f, 136f);
			break;
		case ItemType.Gem:
			rewardIcon.sprite = spriteGem;
			rewardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(130f, 130f);
			break;
		case ItemType.Box:
			// A box id outside these three keeps whatever sprite the icon already had.
			if (loginReward.ItemId == "Bx_Shop_Bronze")
			{
				rewardIcon.sprite = spriteBronzeBox;
			}
			else if (loginReward.ItemId == "Bx_Shop_Silver")
			{
				rewardIcon.sprite = spriteSilverBox;
			}
			else if (loginReward.ItemId == "Bx_Shop_Platinum")
			{
				rewardIcon.sprite = spriteGoldBox;
			}
			rewardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(182f, 182f);
			break;
		case ItemType.DobbleCard:
		{
			_imgCardBg.gameObject.SetActive(true);
			string dobbleId = GamePlayDataManager.instance.dobbleCardInfos[loginReward.ItemId].dobbleId;
			rewardIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleId].icon];
			rewardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 105f);
			// Only dobble cards shift the icon up by 10 units.
			rewardIcon.GetComponent<RectTransform>().localPosition = new Vector2(0f, 10f);
			break;
		}
		case ItemType.PowerCard:
		{
			_imgCardBg.gameObject.SetActive(true);
			string powerId = GamePlayDataManager.instance.powerCardInfos[loginReward.ItemId].powerId;
			int powerType = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerId];
			// Uses the level-1 entry of the power's type to choose the icon.
			rewardIcon.sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(powerType, 1)].icon];
			rewardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(70f, 70f);
			break;
		}
		default:
			rewardIcon.sprite = null;
			break;
		}
		rewardAmount.text = loginReward.ItemAmount.ToString();
	}

	/// <summary>
	/// With instantly true, the check alpha is set directly, and claimed items are grayed. With
	/// instantly false, only the target changes, so Update fades the check without graying.
	/// </summary>
	public void SetCheckState(bool value, bool instantly)
	{
		isChecked = value;
		if (instantly)
		{
			rewardCheck.color = new Color(1f, 1f, 1f, value ? 1f : 0f);
			if (value)
			{
				rewardAmount.color = new Color32(180, 170, 119, byte.MaxValue);
				rewardIcon.color = UISceneGiftReward.COLOR_GIFT_GRAY;
				_imgCardBg.color = UISceneGiftReward.COLOR_GIFT_GRAY;
			}
		}
	}

	public void SetGlowState(bool value)
	{
		rewardGlow.SetActive(value);
	}

	private void Update()
	{
		// Moves at 1 alpha per second, so a full fade in or out takes one second.
		checkAlpha = Mathf.MoveTowards(checkAlpha, isChecked ? 1f : 0f, 1f * Time.deltaTime);
		rewardCheck.color = new Color(1f, 1f, 1f, checkAlpha);
	}
}
