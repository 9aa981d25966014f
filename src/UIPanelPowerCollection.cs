/*
 * Fills a three-per-row scroll grid with the collection powers from the data manager that are
 * marked for display, and sizes the container to the row count. Card instances are kept between
 * builds and reused. A full build selects the first card without scrolling. A level-up refresh
 * instead looks up the skill entry for the selected card's power and level and hands it to
 * MoveToPowerCardLine, which tweens the container to that card's row. Card clicks resolve an index
 * through the same skill lookup, and ChangeSelectCard applies it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelPowerCollection : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private GameObject _cardPrefab;
    [SerializeField]
    private RectTransform _transformScrollContainer;
    [SerializeField]
    private Button _viewDobbleBtn;
    [SerializeField]
    private Text _collectionNotificateNum;

    private Dictionary<string, DobblePowerProperty> _powerDictionary = new Dictionary<string, DobblePowerProperty>(10);

    private List<UIControlCardForCollection> _listUIControlCardForCollection = new List<UIControlCardForCollection>();
    private UIControlCardForCollection _currSelectCard;

    /// <summary>
    /// Passed to the footer's ShowSelectMark on every MoveToPowerCardLine call.
    /// </summary>
    public int _currentSlotIndex = 1;

    private readonly string NOACTIVITE = "???";

    private int _addOneLineHeight = 440;
    private float _moveTime = 0.5f;

    private int clickTargetIndex;

    public event Callback OnDClickViewDobble;

    void Start()
    {
        _viewDobbleBtn.onClick.AddListener(OnClickViewDobble);
    }

    private void OnClickViewDobble()
    {
        if (OnDClickViewDobble != null)
        {
            OnDClickViewDobble();
        }
    }

    private void OnEnable()
    {
        _txtTitle.text = LocalizationManager.Get("LOC_MAINMENU_COLLECTIONS");
        InitAvailableLevelUpCount();
    }

    public void GeneratePowerCards(UISceneCollection.EDobbleSettingType settingType = UISceneCollection.EDobbleSettingType.Profile, bool isUpdateByLevelUp = false)
    {
        _powerDictionary.Clear();
        
        foreach (KeyValuePair<string, DobblePowerProperty> kvp in MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionaryForCollection)
        {
            if (kvp.Value.isShowInCollection)
            {
                _powerDictionary[kvp.Key] = kvp.Value;
            }
        }

        // Rows are count / 3 rounded down, plus one. For example, 7 powers give 3 rows, and 6 also
        // give 3, one more than they fill. The height is rows * 440 + 40.
        int lineAmounts = Mathf.FloorToInt(_powerDictionary.Count / 3) + 1;

        _transformScrollContainer.sizeDelta = new Vector2(_transformScrollContainer.sizeDelta.x, lineAmounts * _addOneLineHeight + 40);

        int controlIndex = 0;
        foreach (DobblePowerProperty powerProperty in _powerDictionary.Values)
        {
            UIControlCardForCollection tempCard;
            // Cards are created and subscribed until the list reaches the filtered count. After
            // that, existing cards are reused from index 0.
            if (_listUIControlCardForCollection.Count < _powerDictionary.Values.Count)
            {
                tempCard = GameObject.Instantiate(_cardPrefab).GetComponent<UIControlCardForCollection>();
                tempCard.OnPowerCardClick += OnPowerCardClick;
                _listUIControlCardForCollection.Add(tempCard);
            }
            else
            {
                tempCard = _listUIControlCardForCollection[controlIndex];
                controlIndex++;
            }

            tempCard.InitPowerCard(powerProperty);
            tempCard.dobbleSettingType = settingType;

            tempCard.GetComponent<RectTransform>().SetParent(_transformScrollContainer, false);
        }

        if (!isUpdateByLevelUp)
        {
            // A full build only marks the first card as selected. It neither shows its flag nor
            // scrolls.
            _currSelectCard = _listUIControlCardForCollection[0];
        }
        else
        {
            DobbleSkillProperty tempSkillProp;
            // The key is built from the power now on the selected card, after reinitialisation.
            // This path needs _currSelectCard from an earlier build, and a lookup miss passes null
            // on.
            Skill_ID_Level tempKey = new Skill_ID_Level(_currSelectCard._powerProperty.powerUpID, _currSelectCard._powerProperty.level);
            MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(tempKey, out tempSkillProp);

            MoveToPowerCardLine(tempSkillProp);
        }
    }

    public void MoveToPowerCardLine(DobbleSkillProperty tempProp)
    {
        // A result of -1 (null input or no match) only hides the old flag. The footer is still
        // updated.
        int targetIndex = GetTargetIndex(tempProp);

        if (targetIndex >= 0)
        {
            int lineIndex = Mathf.FloorToInt(targetIndex / 3);

            if (_currSelectCard != null)
            { _currSelectCard.ShowSelectFlag(false); }

            _currSelectCard = _listUIControlCardForCollection[targetIndex];

            // Row 0 scrolls to 0. Other rows use (row - 2) * 440 + 150, so row 1 gives -290 and
            // row 2 gives 150.
            float positionY = lineIndex > 0 ? (lineIndex - 2) * _addOneLineHeight + 150 : 0;
            LeanTween.moveLocalY(_transformScrollContainer.gameObject, positionY, _moveTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate
            {
                // This method shows only the flag; card select marks are handled in
                // ChangeSelectCard.
                _currSelectCard.ShowSelectFlag();
            });
        }
        else if (_currSelectCard != null)
        {
            _currSelectCard.ShowSelectFlag(false);
        }

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.ShowSelectMark(true, false, _currentSlotIndex);
    }

    private void OnPowerCardClick(DobblePowerProperty powerProperty)
    {
        // Clicks are resolved through the power-up table by power ID and level. A miss makes
        // clickTargetIndex -1.
        Skill_ID_Level tempKey = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
        DobbleSkillProperty tempSkillProp;
        MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(tempKey, out tempSkillProp);

        int targetIndex = GetTargetIndex(tempSkillProp);

        clickTargetIndex = targetIndex;
    }

    public void ChangeSelectCard()
    {
        // An equipped power keeps its select mark when deselected, while an unequipped one loses
        // both its flag and mark.
        if (_currSelectCard._powerProperty.isEquiped)
        {
            _currSelectCard.ShowSelectFlag(false);
        }
        else
        {
            _currSelectCard.ShowSelectFlag(false);
            _currSelectCard.ShowSelectMark(false);
        }

        _currSelectCard = _listUIControlCardForCollection[clickTargetIndex];
        _currSelectCard.ShowSelectFlag();
        _currSelectCard.ShowSelectMark();
    }

    private int GetTargetIndex(DobbleSkillProperty tempProp)
    {
        // Returns -1 for null or no match. A card matches when its power id equals the skill's
        // characterID.
        int index = -1;

        if (tempProp == null)
        { return index; }

        for (int i = 0; i < _listUIControlCardForCollection.Count; i++)
        {
            UIControlCardForCollection tempCard = _listUIControlCardForCollection[i];

            if (tempCard._powerProperty.id == tempProp.characterID)
            {
                index = _listUIControlCardForCollection.IndexOf(tempCard);
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Check if there are power that can be levelup, and refresh the UI.
    /// </summary>
    public void InitAvailableLevelUpCount()
    {
        int number = MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailableDobbleCount();

        if (number > 0)
        {
            // The badge is the parent of the count text. It is shown with the number when the
            // count is positive and hidden otherwise.
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(true);
            _collectionNotificateNum.text = number.ToString();
        }
        else
        {
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
}
