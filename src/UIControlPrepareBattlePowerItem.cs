/*
 * Drives one power slot on the pre-battle screen: shows the equipped power's icon or a plus sign,
 * tracks whether the slot can be clicked, and forwards clicks through onClickPower. Assigning data
 * refreshes the visuals and, for a non-null power, counts the matching power cards in the
 * inventory to decide whether the level-up bar marks it as upgradable. PowerSpriteSet must be set
 * before data gets a non-null value, since the setter looks the icon up in it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlPrepareBattlePowerItem : MonoBehaviour
{
    [SerializeField]
    private Button _button;

    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Image _slot;

    [SerializeField]
    private Image _plus;

    [SerializeField]
    private Image _Imglock;

    [SerializeField]
    private UIControlLevelUpBar _levelUpBar;

    [HideInInspector]
    public SpriteSet PowerSpriteSet;

    public int _slotIndex;

    private bool isPowerLevelUPAble = false;

    readonly private Vector3 iconPlusDisableRotation = new Vector3(0, 0, 45);

    private DobbleSkillSet _dobbleSkillSet;

    private bool _isEnable;

    private bool _isCanEquiped;

    public event OnClickPower onClickPower;

    public UIControlLevelUpBar levelUpBar { get { return _levelUpBar; } }

    public DobbleSkillSet data
    {
        get
        {
            return _dobbleSkillSet;
        }

        set
        {
            _dobbleSkillSet = value;

            // Null data means an empty slot: plus shown, icon cleared, level-up bar hidden.
            var isdobbleSkillDataNotNull = (_dobbleSkillSet != null);

            _icon.gameObject.SetActive(isdobbleSkillDataNotNull);
            _plus.gameObject.SetActive(!isdobbleSkillDataNotNull);
            _icon.sprite = (isdobbleSkillDataNotNull ? PowerSpriteSet[_dobbleSkillSet.icon] : null);
            _plus.gameObject.transform.eulerAngles = Vector3.zero;

            // Runs after the toggles above and always re-enables the button; when _slot is
            // assigned it also shows the slot and hides the plus again.
            isCanEquiped = true;

            if (isdobbleSkillDataNotNull)
            {
                RefreshUpPrompt();
            }
            else
            {
                if (_levelUpBar != null)
                    _levelUpBar.gameObject.SetActive(false);
            }
        }
    }

    public bool isEnable
    {
        get
        {
            return _isEnable;
        }

        set
        {
            _isEnable = value;
            _button.interactable = _isEnable;

            _icon.gameObject.SetActive(_isEnable);
            _plus.gameObject.SetActive(!_isEnable);
            if (_slot != null)
            {
                _slot.gameObject.SetActive(_isEnable);
            }
            _Imglock.gameObject.SetActive(false);

            // A disabled slot turns the plus 45 degrees about Z and enabling resets it; the lock
            // image is hidden in both cases.
            _plus.gameObject.transform.eulerAngles = (_isEnable ? new Vector3(0, 0, 0) : iconPlusDisableRotation);
        }
    }

    public bool isCanEquiped
    {
        set
        {
            _isCanEquiped = value;
            _button.interactable = value;

            if (_slot != null)
            {
                _slot.gameObject.SetActive(_isCanEquiped);
                _plus.gameObject.SetActive(!_isCanEquiped);
            }
        }
    }

    void Awake()
    {
        // Registered once in Awake; the event passes this item so one handler can serve several
        // slots.
        _button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);

        if (onClickPower != null)
        {
            onClickPower(this);
        }
    }

    /// <summary>
    /// Looks up the power's level-up cost by id and level, then compares it with the cards owned.
    /// Example: level 4, 12 cards owned, 10 needed gives upgradable; at level 10 or above it never
    /// is. The bar shows count and cost either way.
    /// </summary>
    private void RefreshUpPrompt()
    {
        Skill_ID_Level skill_ID_Level = new Skill_ID_Level (_dobbleSkillSet.id, _dobbleSkillSet.level);
        DobbleSkillProperty dobbleSkillProperty;
        MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(skill_ID_Level, out dobbleSkillProperty);

        InventoryItem inventoryItem = GetPowerCardInventory (dobbleSkillProperty.characterID);
        // No matching inventory item counts as 0 cards.
        int Count = (inventoryItem)==null? 0:inventoryItem.count;
        if (_dobbleSkillSet.level < 10)
        {
            if ( Count >= dobbleSkillProperty.levelUpCard)
            {
                isPowerLevelUPAble = true;
            }
            else
            {
                isPowerLevelUPAble = false;
            }
        }
        else
        {
            isPowerLevelUPAble = false;
        }

        if (_levelUpBar != null)
        {
            _levelUpBar.gameObject.SetActive(true);
            _levelUpBar.InitBar(Count, dobbleSkillProperty.levelUpCard);
            _levelUpBar.InitCurLevel(skill_ID_Level.level);
        }
    }

    /// <summary>
    /// Returns the first inventory item whose power-card info names powerId, or null if none does;
    /// items with no power-card info are skipped.
    /// </summary>
    private InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem m_rewardInventoryItem = null;
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo info;

            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out info);

            if (info != null && info.powerId == powerId)
            {
                m_rewardInventoryItem = item;
                break;
            }
        }
        return m_rewardInventoryItem;
    }

    public bool IsPowerLevelUPAble()
    {
        return isPowerLevelUPAble;
    }

    public delegate void OnClickPower(UIControlPrepareBattlePowerItem power);
}
