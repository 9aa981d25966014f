using UnityEngine;
using UnityEngine.UI;

// One reward of an opened box: its icon, name and count (times the reward's multiple, 2 once an ad doubled it);
// a dobble or power card also shows its level bar, the cards held against the cards the next level needs.
public class UIControlCardItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgIcon;

    [SerializeField]
    private Text _txtName;

    [SerializeField]
    private Text _txtNum;

    [SerializeField]
    private UIControlLevelUpBar _levelBar;

    private int _cardsHeld;
    private int _cardsNeeded;
    private int _cardsGot;

    public void SetCardInfo(ItemInfo info, int multiple)
    {
        _txtNum.text = "x" + string.Format("{0:n0}", info.count * multiple);
        _levelBar.gameObject.SetActive(false);
        _cardsNeeded = 0;
        DobbleDataManager data = MonoSingleton<DobbleDataManager>.instance;
        switch (info.type)
        {
            case ItemType.DobbleCard:
            {
                DobbleCharacterProperty dobble = data.dobbleCharacterDictionary[GamePlayDataManager.instance.dobbleCardInfos[info.id].dobbleId];
                _imgIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[dobble.icon];
                _txtName.text = dobble.name;
                InventoryItem held = data.GetDobbleCardInventory(dobble.id);
                DobbleSkillProperty skill = data.GetSkillProperty(dobble.powerUpID, dobble.level);
                ShowCards(held, skill, info.count);
                break;
            }
            case ItemType.PowerCard:
            {
                DobblePowerProperty power = data.dobblePowerDictionaryForCollection[GamePlayDataManager.instance.powerCardInfos[info.id].powerId];
                DobbleSkillProperty skill = data.dobblePowerUpDictionary[new Skill_ID_Level(power.powerUpID, power.level)];
                _imgIcon.sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[skill.icon];
                _txtName.text = skill.name;
                ShowCards(data.GetPowerCardInventory(skill.characterID), skill, info.count);
                break;
            }
            case ItemType.Gem:
                _imgIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_diamond"];
                _txtName.text = LocalizationManager.Get("LOC_GEM");
                break;
            case ItemType.Gold:
                _imgIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_monery"];
                _txtName.text = LocalizationManager.Get("LOC_GOLD");
                break;
            default:
                _imgIcon.sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[info.id];
                _txtName.text = info.id;
                break;
        }
    }

    private void ShowCards(InventoryItem held, DobbleSkillProperty skill, int got)
    {
        _cardsHeld = held != null ? held.count : 0;
        _cardsNeeded = skill != null ? skill.levelUpCard : 0;
        _cardsGot = got;
        _levelBar.gameObject.SetActive(true);
        _levelBar.InitBar(Mathf.Max(0, _cardsHeld - _cardsGot), _cardsNeeded);
    }

    // Fills the level bar from the cards held before the box to the cards held now.
    public void StartSliderAni()
    {
        if (_cardsNeeded <= 0)
        {
            return;
        }
        LeanTween.value(gameObject, Mathf.Max(0, _cardsHeld - _cardsGot), _cardsHeld, 0.5f).setOnUpdate((float value) =>
        {
            _levelBar.InitBar((int)value, _cardsNeeded);
        });
    }
}
