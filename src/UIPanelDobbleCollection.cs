/*
 * Fills a scrollable grid, three cards per row, with the characters the data manager marks for the
 * collection, and sizes the scroll container to the row count. Card instances are kept between
 * builds and reused. A full build selects the card of the first character equipped for battle,
 * then MoveToDobbleCardLine tweens the container so that card's row is visible. A card click only
 * records an index, which ChangeSelectCard applies later. An unlock event refreshes the matching
 * card, and public helpers give a tutorial card indices and positions and let it jump the content
 * to a row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelDobbleCollection : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private GameObject _cardPrefab;
    [SerializeField]
    private RectTransform _transformScrollContainer;
    [SerializeField]
    private Button _viewPowerBtn;
    [SerializeField]
    private Text _collectionNotificateNum;

    // the identification show DobbleCollection is available or not
    public bool isAvailable;

    private Dictionary<string, DobbleCharacterProperty> _dobbleCharacterDictionary = new Dictionary<string, DobbleCharacterProperty>(12);
    
    private List<UIControlCardForCollection> _listUIControlCardForCollection = new List<UIControlCardForCollection>();
    private UIControlCardForCollection _currSelectCard;

    private readonly string NOACTIVITE = "???";

    /// <summary>
    /// Height of one card row in the container's units. Both the container height and the scroll
    /// offsets in MoveToDobbleCardLine and SetContentLine are computed from it.
    /// </summary>
    private int _addOneLineHeight = 440;
    private float _moveTime = 0.5f;

    private LTDescr _tweenHandler;
    /// <summary>
    /// Written by OnCardClick and read by ChangeSelectCard. It stays 0 until a card is clicked.
    /// </summary>
    private int clickTargetIndex;

    public event Callback OnDClickViewPower;

    void Start()
    {
        // Start runs once per component, so showing the panel again does not add a second
        // listener.
        _viewPowerBtn.onClick.AddListener(OnClickViewPower);
    }

    void Awake()
    {
        // The listener is registered here and removed in OnDestroy, so unlock events also arrive
        // while the panel is inactive. OnDobbleUnlocked ignores those.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
    }

    private void OnClickViewPower()
    {
        if (OnDClickViewPower != null)
        {
            OnDClickViewPower();
        }
    }

    private void OnEnable()
    {
        // Each time the panel is shown it is marked available, and its title and level-up badge
        // are refreshed.
        isAvailable = true;
        _txtTitle.text = LocalizationManager.Get("LOC_MAINMENU_COLLECTIONS");
        InitAvailableLevelUpCount();
    }

    /// <summary>
    /// With isUpdateByLevelUp true the current selection is kept. A full build must therefore have
    /// run earlier, because the last step reads _currSelectCard.
    /// </summary>
    public void GenerateDobbleCards(UISceneCollection.EDobbleSettingType settingType = UISceneCollection.EDobbleSettingType.Profile, bool isUpdateByLevelUp = false)
    {
        // The filtered dictionary is rebuilt on every call, and FindSecondDobbleIndex later reads
        // it.
        _dobbleCharacterDictionary.Clear();
       
        foreach (KeyValuePair<string, DobbleCharacterProperty> kvp in MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary)
        {
            if (kvp.Value.isShowInCollection)
            {
                _dobbleCharacterDictionary[kvp.Key] = kvp.Value;
            }
        }

        // Rows of three, rounded up. For example, 7 characters give 7 / 3 = 2.33, so 3 rows and a
        // height of 3 * 440 + 40 = 1360. No characters give a height of 40.
        int lineAmounts = Mathf.CeilToInt(float.Parse(_dobbleCharacterDictionary.Count.ToString()) / 3);

        _transformScrollContainer.sizeDelta = new Vector2(_transformScrollContainer.sizeDelta.x, lineAmounts * _addOneLineHeight + 40);

        int controlIndex = 0;
        foreach (DobbleCharacterProperty dobbleProperty in _dobbleCharacterDictionary.Values)
        {
            UIControlCardForCollection tempCard;
            // New cards are instantiated and subscribed to clicks until the list is as long as the
            // filtered count. After that, existing cards are reused from index 0. For example,
            // with 5 cached cards and 7 characters, the first two characters get new cards and the
            // other five reuse entries 0 to 4.
            if (_listUIControlCardForCollection.Count < _dobbleCharacterDictionary.Values.Count)
            {
                tempCard = Instantiate(_cardPrefab).GetComponent<UIControlCardForCollection>();
                tempCard.OnCardClick += OnCardClick;
                _listUIControlCardForCollection.Add(tempCard);
            }
            else
            {
                tempCard = _listUIControlCardForCollection[controlIndex];
                controlIndex++;
            }

            tempCard.InitDobbleCard(dobbleProperty);
            tempCard.dobbleSettingType = settingType;

            // With worldPositionStays false, the card keeps the prefab's local placement relative
            // to the container instead of its world placement.
            tempCard.GetComponent<RectTransform>().SetParent(_transformScrollContainer, false);
        }

        // Only a full build resets the selection. A level-up refresh keeps the card that was
        // already selected.
        if (!isUpdateByLevelUp)
        {
            // An empty equipped list is refreshed first, because the next statement reads its
            // first entry.
            if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count == 0)
            {
                MonoSingleton<DobbleInBattle>.instance.RefreshDobblePowerList();
            }

            DobbleInBattleSet infoInBattle = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
            DobbleCharacterProperty tempProp;
            // The lookup uses the manager's full dictionary. A miss leaves tempProp null, which
            // selects card 0.
            MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(infoInBattle.dobbleID, out tempProp);

            int targetIndex = tempProp == null ? 0 : GetTargetIndex(tempProp);
            _currSelectCard = _listUIControlCardForCollection[targetIndex];
        }

        MoveToDobbleCardLine(_currSelectCard._dobbleProperty);
    }

    public void MoveToDobbleCardLine(DobbleCharacterProperty characterProperty = null)
    {
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._footer.ShowSelectMark(true, true, 0);

        int targetIndex = characterProperty == null ? 0 : GetTargetIndex(characterProperty);

        // targetIndex / 3 is already integer division, so this is the row; for example, index 7
        // gives row 2.
        int lineIndex = Mathf.FloorToInt(targetIndex / 3);

        // Rows 0 and 1 scroll to 0. From row 2 on, the offset is (row - 2) * 440 + 150, so row 2
        // gives 150 and row 3 gives 590.
        if (lineIndex > 1)
        {
            // The old card is hidden before the tween, and the new card shows its flag and mark
            // only when the tween completes. If the target is the same card, it is hidden and then
            // shown again.
            _currSelectCard.ShowSelectFlag(false);
            _currSelectCard.ShowSelectMark(false);

            _currSelectCard = _listUIControlCardForCollection[targetIndex];
            float positionY = (lineIndex - 2) * _addOneLineHeight + 150;

            LeanTween.moveLocalY(_transformScrollContainer.gameObject, positionY, _moveTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate
            {
                _currSelectCard.ShowSelectFlag();
                _currSelectCard.ShowSelectMark();
            });
        }
        else
        {
            _currSelectCard.ShowSelectFlag(false);
            _currSelectCard.ShowSelectMark(false);

            _currSelectCard = _listUIControlCardForCollection[targetIndex];
            LeanTween.moveLocalY(_transformScrollContainer.gameObject, 0, _moveTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate
            {
                _currSelectCard.ShowSelectFlag();
                _currSelectCard.ShowSelectMark();
            });
        }
    }

    private void OnCardClick(DobbleCharacterProperty characterProperty)
    {
        // A click only stores the index. The selection changes when ChangeSelectCard is called,
        // and no scrolling happens then.
        int targetIndex = GetTargetIndex(characterProperty);
        clickTargetIndex = targetIndex;
    }

    public void ChangeSelectCard()
    {
        // Needs an existing selection, since the old card is hidden first.
        _currSelectCard.ShowSelectFlag(false);
        _currSelectCard.ShowSelectMark(false);

        _currSelectCard = _listUIControlCardForCollection[clickTargetIndex];
        _currSelectCard.ShowSelectFlag();
        _currSelectCard.ShowSelectMark();
    }

    private int GetTargetIndex(DobbleCharacterProperty characterProperty)
    {
        // Starting at 0 means a property with no matching card resolves to the first card.
        int index = 0;

        for (int i = 0; i < _listUIControlCardForCollection.Count; i++)
        {
            UIControlCardForCollection tempCard = _listUIControlCardForCollection[i];

            if (tempCard._dobbleProperty.id == characterProperty.id)
            {
                index = _listUIControlCardForCollection.IndexOf(tempCard);
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Check if there are dobbles characters that can be levelup, and refresh the UI.
    /// </summary>
    public void InitAvailableLevelUpCount()
    {
        int number = MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailablePowerCount();

        if (number > 0)
        {
            // The badge is the parent object of the count text. It is shown with the number when
            // the count is positive and hidden otherwise.
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(true);
            _collectionNotificateNum.text = number.ToString();
        }
        else
        {
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Find the second dobble to equip.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="lineIndex"></param>
    /// <returns></returns>
    public bool FindSecondDobbleIndex(out int index, out int lineIndex)
    {
        index = -1;
        lineIndex = -1;
        DobbleCharacterProperty dcp = null;
        // Only activated characters from the last build are counted. With fewer than two there is
        // no second one, and both outputs stay -1.
        List<DobbleCharacterProperty> tempList = new List<DobbleCharacterProperty>(_dobbleCharacterDictionary.Count);
        foreach (DobbleCharacterProperty tempProp in _dobbleCharacterDictionary.Values)
        {
            if (tempProp.isActivated)
            {
                tempList.Add(tempProp);
            }
        }

        if (tempList.Count < 2)
        {
            return false;
        }

        // Takes the first activated, unequipped character in the dictionary's enumeration order.
        // If every activated one is equipped, the method returns false.
        dcp = tempList.Find((o) => { return !o.isEquiped; });

        if (dcp == null)
        {
            return false;
        }

        index = GetTargetIndex(dcp);
        // Row computed the same way as in MoveToDobbleCardLine; for example, index 4 gives row 1.
        lineIndex = index / 3;
        return true;
    }

    // The card at index: its rect for the tutorial's mask (position in the mask's units, 100 a world unit) and a place for its arrow.
    public void GetCardPos(int index, out Rect rect, out Vector3 handPosition)
    {
        RectTransform card = _listUIControlCardForCollection[index].GetComponent<RectTransform>();
        rect = new Rect(card.position.x * 100, card.position.y * 100, card.rect.width, card.rect.height);
        // index must lie within the card list. handPosition is the card's world position, without
        // the scaling applied to rect.
        handPosition = card.position;
    }

    /// <summary>
    /// Set the content line position.
    /// </summary>
    /// <param name="index"></param>
    public void SetContentLine(int index)
    {
        // One step here is 440 + 40 = 480, so index counts rows; for example, row 2 asks for 960.
        float stepLength = _addOneLineHeight + 40;    
        RectTransform ClipTransform = _transformScrollContainer.parent.GetComponent<RectTransform>();

        Vector2 vContentSize = _transformScrollContainer.sizeDelta;
        Vector2 vClipSize = ClipTransform.rect.size;

        // Ignore horizontal direction.
        if(vContentSize.y <= vClipSize.y)
        {
            // Content that is no taller than its parent viewport cannot scroll, so nothing moves.
            return;
        }

        // Check validation.
        float validRange = vContentSize.y - vClipSize.y;

        float newPosY = index * stepLength;
        // The offset is clamped to the overflow. For example, with content 1360 and viewport 1000
        // the range is 360, so row 2's 960 becomes 360.
        newPosY = Mathf.Min(newPosY, validRange);

        // A running tween on the container is cancelled first; otherwise it would keep moving the
        // content after this jump.
        LeanTween.cancel(_transformScrollContainer.gameObject);
        Vector2 vNewPos = _transformScrollContainer.anchoredPosition;
        vNewPos.y = newPosY;
        // The position is set at once on anchoredPosition, whereas MoveToDobbleCardLine animates
        // the local position.
        _transformScrollContainer.anchoredPosition = vNewPos;
    }

    private void OnDobbleUnlocked(EventBase eb)
    {
        // Unlock events also arrive while the panel is hidden, and those are ignored.
        if(enabled && this.gameObject.activeInHierarchy)
        {
            // eventValue is cast to string, so the event must carry the character ID as a string.
            string dobbleID = (string)eb.eventValue;
            DobbleCharacterProperty character = null;

            if (MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(dobbleID, out character))
            {
                // The flag is set on the manager's own entry, which the card is then reinitialised
                // with.
                character.isActivated = true;

                // Only an active card showing the same character id is refreshed. If none is
                // found, nothing changes.
                UIControlCardForCollection card = _listUIControlCardForCollection.Find((o) => { return o.isActiveAndEnabled && o._dobbleProperty != null && o._dobbleProperty.id == character.id; });
                if (card != null)
                {
                    card.InitDobbleCard(character);
                }
            }
        }
    }
}
