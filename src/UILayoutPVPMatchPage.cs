/*
 * Shows the PVP matching screen: the player's character icon, level and power icons next to a
 * matching label that animates with trailing dots, then a panel for the rival's character and
 * powers once an opponent is known. SetDobblePowerImg fills the player side and shows the matching
 * panel. SetOpponentDobblePowerImg hides that panel, shows the opponent panel and fills the rival
 * side. Icons are found through DobbleDataManager lookups into RewardItemUtil sprite tables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILayoutPVPMatchPage : MonoBehaviour
{
    [SerializeField]
    private Image _imgPlayerDobble;
    [SerializeField]
    private List<Image> _imgPlayerPowers;
    [SerializeField]
    private Text _txtPlayerDobbleLevel;
    [SerializeField]
    private List<Text> _txtPlayerPowerLevel;

    [SerializeField]
    private Image _imgRivalDobble;
    [SerializeField]
    private List<Image> _imgRivalPowers;
    [SerializeField]
    private Text _txtRivalDobbleLevel;
    [SerializeField]
    private List<Text> _txtRivalPowerLevel;

    [SerializeField]
    UIControlFooter _uifooter;

    [SerializeField]
    private RectTransform _rtfMatching;
    [SerializeField]
    private RectTransform _rtfOpponentSetting;
    [SerializeField]
    private Text _txtMatching;

    float _time;
    int _index;
    /// <summary>
    /// Patterns cycled by Update; slot {0} receives the localized matching text, followed by zero
    /// to three dots.
    /// </summary>
    string[] loadingTexts = { "{0}", "{0}.", "{0}..", "{0}..." };

    /// <summary>
    /// The footer is hidden each time the page is enabled.
    /// </summary>
    void OnEnable()
    {
        _uifooter.gameObject.SetActive(false);
    }

    void Start()
    {
        _txtMatching.text = LocalizationManager.Get("LOC_NOT_MATCHING");
    }

    void Update()
    {
        if (_txtMatching.gameObject.activeInHierarchy)
        {
            _time += Time.deltaTime;

            // The timer only advances while the label is active in the hierarchy; every 0.4
            // seconds the next pattern is applied, and _index runs 0, 1, 2, 3 and then wraps to 0
            // through the modulo.
            if (_time > 0.4f)
            {
                _time = 0f;
                _txtMatching.text = string.Format(loadingTexts[_index], LocalizationManager.Get("LOC_NOT_MATCHING"));
                _index = (_index + 1) % loadingTexts.Length;
            }
        }
    }

    public void SetDobblePowerImg( List<DobbleInfo> dobbleID, List<PowerInfo> powerIDs)
    {
        // Each entry writes the same single image and label, so the last entry in dobbleID is the
        // one left showing.
        for (int i = 0; i < dobbleID.Count; i++)
        {
            string dobbleImg = MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleID[i].id].icon;

            _imgPlayerDobble.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[dobbleImg];
            _txtPlayerDobbleLevel.text = dobbleID[i].level.ToString();
            _imgPlayerDobble.gameObject.SetActive(true);
        }

        for (int i = 0; i < powerIDs.Count; i++)
        {
            // The power id is mapped to a skill id, and the icon always comes from that skill's
            // level 1 entry, while the displayed level comes from the PowerInfo; the image and
            // text lists need at least powerIDs.Count elements.
            int powerInfoID = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerIDs[i].id];
            string powerImg = MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(powerInfoID, 1)].icon;

            _imgPlayerPowers[i].sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[powerImg];
            _txtPlayerPowerLevel[i].text = powerIDs[i].level.ToString();
            _imgPlayerPowers[i].gameObject.SetActive(true);
        }
        _rtfMatching.gameObject.SetActive(true);
        _rtfOpponentSetting.gameObject.SetActive(false);
    }

    public void SetOpponentDobblePowerImg(List<DobbleInfo> dobbleID, List<PowerInfo> powerIDs)
    {
        // Panels are switched before filling, the reverse order and state of SetDobblePowerImg, so
        // the rival panel takes the matching panel's place.
        _rtfMatching.gameObject.SetActive(false);
        _rtfOpponentSetting.gameObject.SetActive(true);

        for (int i = 0; i < dobbleID.Count; i++)
        {
            string dobbleImg = MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleID[i].id].icon;

            _imgRivalDobble.sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[dobbleImg];
            _txtRivalDobbleLevel.text = dobbleID[i].level.ToString();
            _imgRivalDobble.gameObject.SetActive(true);
        }

        for (int i = 0; i < powerIDs.Count; i++)
        {
            int powerInfoID = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerIDs[i].id];
            string powerImg = MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(powerInfoID, 1)].icon;

            _imgRivalPowers[i].sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[powerImg];
            _txtRivalPowerLevel[i].text = powerIDs[i].level.ToString();
            _imgRivalPowers[i].gameObject.SetActive(true);
        }
    }
}
