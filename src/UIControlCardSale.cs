/*
 * Shows one card offer in the shop: whether it is sold out, its current price, its icon, name and
 * level, and how many owned cards count toward the next level. Init reads the price list and the
 * item's remaining purchase count from ShopDataManager, then fills the view from either the
 * character-card data or the power-card data. Init must run before a click, because OnClick hands
 * the fields Init stored to a DialogBuyCard. It also clears this card's new-item badge and, when a
 * shop scene was given, links that dialog back to the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlCardSale : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private GameObject _goDobbleCard;

    [SerializeField]
    private Image _imgDobbleCardIcon;

    [SerializeField]
    private Image _imgPowerCardIcon;

    [SerializeField]
    private GameObject _goCardNotificate;

    [SerializeField]
    private Text _txtCardNotificateNum;

    [SerializeField]
    [Header("Level Bar")]
    private UIControlLevelUpBar _levelBar;

    [SerializeField]
    private GameObject _goDobbleLevel;

    [SerializeField]
    private Text _txtLevel;

    [SerializeField]
    private Image _LevelUpPrompt;

    [SerializeField]
    private GameObject _goDobbleCards;

    [SerializeField]
    private GameObject _goPowerCards;

    [SerializeField]
    private Text _txtCost;

    [SerializeField]
    private Button _buyBtn;

    [SerializeField]
    private GameObject _goLayoutPrice;

    [SerializeField]
    private GameObject _goLayoutSoldOut;

    public ShopCardItem _itemData;

    private UISceneShop _uiSceneShop;

    private DobbleCharacterProperty dobbleProperty;

    private DobblePowerProperty powerProperty;

    private string _dialogBuyCardPath = "DialogBuyCard";

    private string _cardIndex;

    private int costNum;

    private int costAll;

    private int currentPriceIndex;

    private List<int> priceList;

    /// <summary>
    /// The listener is added once here, so Init can run again on the same object without adding
    /// duplicate click handlers.
    /// </summary>
    private void Awake()
    {
        _buyBtn.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// isNew only sets the badge shown now; OnClick reads the separate PlayerPrefs flag stored
    /// under cardIndex.
    /// </summary>
    public void Init(ShopCardItem itemData, UISceneShop uiSceneShop = null, string cardIndex = "card1", bool isNew = false)
    {
        _itemData = itemData;
        _uiSceneShop = uiSceneShop;
        _cardIndex = cardIndex;
        // Reset so a sold-out card doesn't keep an index from an earlier Init.
        currentPriceIndex = 0;
        // With no price list for this card, Init logs and returns before any icon, title or level
        // is set, so the view keeps its previous content.
        if (MonoSingleton<ShopDataManager>.instance.CardPriceXmlDic.TryGetValue(_itemData.cardID, out priceList))
        {
            int count = priceList.Count;
            if (isNew)
            {
                _goCardNotificate.SetActive(true);
                _txtCardNotificateNum.text = "1";
            }
            else
            {
                _goCardNotificate.SetActive(false);
            }
            if (_itemData.leftPurchaseCount > 0)
            {
                // Purchases move through the price list in order. For example, with 3 prices and 1
                // purchase left, the index is 3 - 1 = 2, which is the last price.
                currentPriceIndex = count - _itemData.leftPurchaseCount;
                costNum = priceList[currentPriceIndex];
                _buyBtn.enabled = true;
                _goLayoutSoldOut.SetActive(false);
                _goLayoutPrice.SetActive(true);
            }
            else
            {
                // When sold out, the price layout is hidden and the button disabled, so the cost
                // text set at the end isn't shown.
                _buyBtn.enabled = false;
                _goLayoutSoldOut.SetActive(true);
                _goLayoutPrice.SetActive(false);
            }
        }
        else
        {
            Debugger.Log("No available price list found");
            return;
        }
        if (_itemData.cardType == ShopItem.EItemType.DOBBLECARD)
        {
            GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(_itemData.cardID, out var dobbleCardInfo);
            // Only the property for this card's type is assigned here. OnClick passes both
            // properties to the dialog.
            MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(dobbleCardInfo.dobbleId, out dobbleProperty);
            _goDobbleCard.SetActive(true);
            _imgPowerCardIcon.gameObject.SetActive(false);
            _imgDobbleCardIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[dobbleProperty.icon];
            _txtTitle.text = dobbleProperty.name;
            _goDobbleCards.SetActive(true);
            _goPowerCards.SetActive(false);
            InventoryItem dobbleCardInventory = MonoSingleton<DobbleDataManager>.instance.GetDobbleCardInventory(dobbleProperty.id);
            // The skill property is read at the character's current level, so levelUpCard is the
            // number of cards needed to reach the next level.
            DobbleSkillProperty skillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(dobbleProperty.powerUpID, dobbleProperty.level);
            int dobbleCardCount = ((dobbleCardInventory != null) ? dobbleCardInventory.count : 0);
            _levelBar.InitBar(dobbleCardCount, skillProperty.levelUpCard);
            // Below level 10, the level display is shown and the prompt lights up once owned cards
            // meet the requirement, for example 12 owned against 10 needed. At level 10 or higher,
            // both are hidden.
            if (dobbleProperty.level < 10)
            {
                _goDobbleLevel.SetActive(true);
                _LevelUpPrompt.gameObject.SetActive(dobbleCardCount >= skillProperty.levelUpCard);
            }
            else
            {
                _goDobbleLevel.SetActive(false);
                _LevelUpPrompt.gameObject.SetActive(false);
            }
            _txtLevel.text = dobbleProperty.level.ToString();
        }
        else
        {
            List<DobbleSkillSet> activatedSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetActivatedSkillProperty();
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(_itemData.cardID, out var powerCardInfo);
            // A power card takes two lookups: the card info gives a power id, and that power's
            // upgrade id and level together form the key for its skill data.
            MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionaryForCollection.TryGetValue(powerCardInfo.powerId, out powerProperty);
            Skill_ID_Level key = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
            MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(key, out var powerSkillProperty);
            _goDobbleCard.SetActive(false);
            _imgPowerCardIcon.gameObject.SetActive(true);
            _imgPowerCardIcon.sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[powerSkillProperty.icon];
            _txtTitle.text = powerSkillProperty.name;
            _goDobbleCards.SetActive(false);
            _goPowerCards.SetActive(true);
            // Owned cards are counted by the skill's characterID, not by the shop card id.
            InventoryItem powerCardInventory = MonoSingleton<DobbleDataManager>.instance.GetPowerCardInventory(powerSkillProperty.characterID);
            int powerCardCount = ((powerCardInventory != null) ? powerCardInventory.count : 0);
            _levelBar.InitBar(powerCardCount, powerSkillProperty.levelUpCard);
            if (powerSkillProperty.level < 10)
            {
                _goDobbleLevel.SetActive(true);
                _LevelUpPrompt.gameObject.SetActive(powerCardCount >= powerSkillProperty.levelUpCard);
            }
            else
            {
                _goDobbleLevel.SetActive(false);
                _LevelUpPrompt.gameObject.SetActive(false);
            }
            _txtLevel.text = powerSkillProperty.level.ToString();
        }
        _txtCost.text = $"{costNum:n0}";
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // A value of 1 under this card's key marks an unseen new item. Clearing it lowers the
        // shop's notification total once and sets the key to 0, so later clicks don't lower it
        // again.
        if (PlayerPrefs.GetInt(_cardIndex) == 1)
        {
            MonoSingleton<ShopDataManager>.instance.shopNotificationNum--;
            PlayerPrefs.SetInt(_cardIndex, 0);
            _goCardNotificate.SetActive(false);
        }
        DialogBuyCard dialogBuyCard = (DialogBuyCard)MonoSingleton<UIManager>.instance.Open(_dialogBuyCardPath);
        // The dialog receives the full price list and current index, so it can work out later
        // prices itself.
        dialogBuyCard.Init(_itemData, costNum, currentPriceIndex, priceList, dobbleProperty, powerProperty);
        if (_uiSceneShop != null)
        {
            // The handler and the dialog object are linked only when a shop scene was passed to
            // Init.
            dialogBuyCard.OnPurchaseShopItemFinish += _uiSceneShop.OnPurchseFinish;
            _uiSceneShop._dialogBuyCard = dialogBuyCard.gameObject;
        }
    }
}
