/*
 * Fills one pack-item row in the shop UI. InitItem hides every type container, then shows the one
 * for the item's type and sets its title, icon and count. Card types resolve their names and icons
 * through chained template and property dictionaries. Other types take a localization key from
 * name and a sprite from the given SpriteSet keyed by icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlSpecialItem : MonoBehaviour {
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Image _imgBoxIcon;
    [SerializeField]
    private Image _imgGemIcon;
    [SerializeField]
    private Image _imgDobbleIcon;
    [SerializeField]
    private Image _imgPowerIcon;
    [SerializeField]
    private Image _imgEnergyIcon;

    [SerializeField]
    private GameObject _goEnergyContainer;
    [SerializeField]
    private GameObject _goBoxImgContainer;
    [SerializeField]
    private GameObject _goGemImgContainer;
    [SerializeField]
    private GameObject _goDobbleContainer;
    [SerializeField]
    private GameObject _goPowerContainer;
    [SerializeField]
    private Text _txtNum;

    /// <summary>
    /// The icon field is a lookup key throughout: a card template id for dobble and power cards,
    /// and a sprite name otherwise.
    /// </summary>
    public void InitItem(PackItem itemData, SpriteSet shopSpriteSet)
    {
        // Changes the caller's PackItem: any icon containing "Power" (case-sensitive) is treated
        // as a power card, whatever its declared type.
        if (itemData.icon.Contains("Power"))
            itemData.type = ShopItem.EItemType.POWERCARD;
        // Hiding all five containers first keeps a reused row from showing a previous type's
        // container.
        _goBoxImgContainer.SetActive(false);
        _goGemImgContainer.SetActive(false);
        _goDobbleContainer.SetActive(false);
        _goPowerContainer.SetActive(false);
        _goEnergyContainer.SetActive(false);
        switch (itemData.type)
        {
            case ShopItem.EItemType.DOBBLECARD:
                {
                    _goDobbleContainer.SetActive(true);
                    DobbleCharacterProperty dobbleProperty;
                    DobbleCardTemplateInfo dobbleTemplateInfo;
                    // Every key in this chain must exist, because TryGetValue's return value is
                    // ignored and the out values are read directly. The template id leads to a
                    // dobbleId, which gives the character's name and the icon key into CardIcon.
                    GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(itemData.icon, out dobbleTemplateInfo);
                    MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(dobbleTemplateInfo.dobbleId, out dobbleProperty);
                    _txtTitle.text = dobbleProperty.name;
                    _imgDobbleIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[dobbleProperty.icon];
                    // "{0:n0}" formats with group separators and no decimals in the current
                    // culture, so 12500 becomes "12,500" under en-US.
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
            case ShopItem.EItemType.POWERCARD:
                {
                    _goPowerContainer.SetActive(true);
                    PowerCardTemplateInfo powerTemplateInfo;
                    // This chain is longer: the template id gives a powerId, the power property
                    // gives a (powerUpID, level) key, and that gives the skill's name and the icon
                    // key into PowerIcon. These keys must exist too.
                    GamePlayDataManager.instance.powerCardInfos.TryGetValue(itemData.icon, out powerTemplateInfo);
                    DobblePowerProperty dobblePowerProperty;
                    MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionaryForCollection.TryGetValue(powerTemplateInfo.powerId, out dobblePowerProperty);
                    Skill_ID_Level skill_ID_Level = new Skill_ID_Level(dobblePowerProperty.powerUpID, dobblePowerProperty.level);
                    DobbleSkillProperty skillProperty;
                    MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(skill_ID_Level, out skillProperty);
                    _txtTitle.text = skillProperty.name;
                    _imgPowerIcon.sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[skillProperty.icon];
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
            case ShopItem.EItemType.BOX:
                {
                    _goBoxImgContainer.SetActive(true);
                    _txtTitle.text = LocalizationManager.Get(itemData.name);
                    _imgBoxIcon.sprite = shopSpriteSet[itemData.icon];
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
            case ShopItem.EItemType.GEM:
                {
                    _goGemImgContainer.SetActive(true);
                    _txtTitle.text = LocalizationManager.Get(itemData.name);
                    _imgGemIcon.sprite = shopSpriteSet[itemData.icon];
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
            // Gold reuses the gem container and the gem image.
            case ShopItem.EItemType.GOLD:
                {
                    _goGemImgContainer.SetActive(true);
                    _txtTitle.text = LocalizationManager.Get(itemData.name);
                    _imgGemIcon.sprite = shopSpriteSet[itemData.icon];
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
            case ShopItem.EItemType.ENERGY:
                {
                    _goEnergyContainer.SetActive(true);
                    _txtTitle.text = LocalizationManager.Get(itemData.name);
                    _imgEnergyIcon.sprite = shopSpriteSet[itemData.icon];
                    // The energy count is shown through TimeManager.CDFormatStr instead of the
                    // number format used by the other types.
                    string LOC_cdText = TimeManager.instance.CDFormatStr(itemData.count);                  
                    _txtNum.text = LOC_cdText;
                    break;
                }
            // Any other type is drawn like a box.
            default:
                {
                    _goBoxImgContainer.SetActive(true);
                    _txtTitle.text = LocalizationManager.Get(itemData.name);
                    _imgBoxIcon.sprite = shopSpriteSet[itemData.icon];
                    _txtNum.text = string.Format("{0:n0}", itemData.count);
                    break;
                }
        }
    }
}
