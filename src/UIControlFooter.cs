using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The footer of the level, arena and collection pages: the equipped dobble and powers, Return, and the Fight
// button that checks the energy, spends it and starts the fight.
public class UIControlFooter : MonoBehaviour
{
    public static UIControlFooter instance;
    public static bool isDobbleDisplayNow;

    [SerializeField] private Button _btnReturn;
    [SerializeField] private Button _btnFight;
    [SerializeField] private Text _txtBtn;
    [SerializeField] private Text _txtEnergyCost;
    [SerializeField] private Text _txtLevelUpCount;
    [SerializeField] private GameObject _flyingEnergy;
    [SerializeField] private GameObject _selectMark;

    public UIControlSelectedCharacterEquip _chooseCharacterItem;
    public List<UIControlSelectedPowerEquip> _choosePowerItem = new List<UIControlSelectedPowerEquip>();

    public event Callback OnClickOK;
    public event Callback OnClickReturn;
    public Callback OnDeleClickOk;

    private BattleData _data;

    public bool isLocked { get; private set; }

    void Awake()
    {
        instance = this;
        _btnReturn.onClick.AddListener(OnClickReturnBtn);
        _btnFight.onClick.AddListener(OnClickFightBtn);
    }

    void Start()
    {
        _chooseCharacterItem.onSelectedCharacterClick += item => ShowCollection(UISceneCollection.EPanel.DOBBLE, 0);
        for (int i = 0; i < _choosePowerItem.Count; i++)
        {
            int slot = i;
            _choosePowerItem[i].onSelectedPowerClick += item => ShowCollection(UISceneCollection.EPanel.POWER, slot);
        }
    }

    // A slot's tap shows the collection's dobbles, or its powers for that slot.
    void ShowCollection(UISceneCollection.EPanel panel, int slot)
    {
        if (!MonoSingleton<UIManager>.instance.IsOpen("UISceneCollection"))
        {
            MonoSingleton<UIManager>.instance.Open("UISceneCollection");
        }
        UISceneCollection collection = MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection");
        collection.PanelType = panel;
        collection.DispalyPanel();
        if (panel == UISceneCollection.EPanel.DOBBLE)
        {
            collection._panelDobble.GenerateDobbleCards(UISceneCollection.EDobbleSettingType.Attacker);
        }
        else
        {
            collection._panelPower._currentSlotIndex = slot;
            collection._panelPower.GeneratePowerCards(UISceneCollection.EDobbleSettingType.Attacker);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Init(BattleData data)
    {
        _data = data;
        _txtEnergyCost.text = data == null ? string.Empty : data.cost.ToString();
        CheckTutorialTrigger();
    }

    public void FightBtnRefresh(bool isShow)
    {
        _btnFight.gameObject.SetActive(isShow);
    }

    public void SetBtnText(string text)
    {
        _txtBtn.text = text;
    }

    public void ShowSelectMark(bool isShow, bool isDobble, int index)
    {
        _selectMark.SetActive(isShow);
        if (!isShow)
        {
            return;
        }
        Transform slot = isDobble ? _chooseCharacterItem.transform : _choosePowerItem[index].transform;
        _selectMark.transform.position = slot.position;
    }

    public void InitDobbleAndPower()
    {
        DobbleDataManager dataManager = MonoSingleton<DobbleDataManager>.instance;
        _chooseCharacterItem.characterSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("CharacterSmallIcon");
        _chooseCharacterItem.data = dataManager.GetActivatedCharacter().Find(o => o.isEquiped);
        List<DobbleSkillSet> powers = dataManager.GetActivatedSkillProperty().FindAll(o => o.isEquiped);
        for (int i = 0; i < _choosePowerItem.Count; i++)
        {
            _choosePowerItem[i].powerSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(DobbleDataManager.POWER_SPRITE_SET);
            _choosePowerItem[i].data = powers.Find(o => o.equipedSlot == i);
        }
        InitLevelUpAvailableCount();
    }

    public void InitLevelUpAvailableCount()
    {
        int count = MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailableCount();
        _txtLevelUpCount.gameObject.SetActive(count > 0);
        _txtLevelUpCount.text = count.ToString();
    }

    public bool IsDobbleLevelUPAble()
    {
        return MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailableDobbleCount() > 0;
    }

    public bool IsPowerLevelUPAble()
    {
        return MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailablePowerCount() > 0;
    }

    public void CheckTutorialTrigger()
    {
        TutorialActions.TriggerConditionalTutorials();
    }

    // The fight button of a level item: the level page checks the energy, then the energy flies to the button and is spent.
    public void ExecutePVEFightBtn(Vector3 destination)
    {
        if (isLocked || !MonoSingleton<UIManager>.instance.GetUIComponent<UIControlLevelPage>("UISceneLevelPage").CheckEnergy())
        {
            return;
        }
        StartCoroutine(SpendEnergyAndFight(destination));
    }

    void OnClickFightBtn()
    {
        AudioManager.Instance.PlaySFX("SFX_ENTER");
        if (OnDeleClickOk != null)
        {
            OnDeleClickOk();
            return;
        }
        if (isLocked || _data == null)
        {
            return;
        }
        if (UserProfile.current.gameInfo.energy < _data.cost && MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            UIDialogBuyEnergy.ShowDialog();
            return;
        }
        StartCoroutine(SpendEnergyAndFight(_btnFight.transform.position));
    }

    IEnumerator SpendEnergyAndFight(Vector3 destination)
    {
        isLocked = true;
        bool limited = MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1;
        if (limited)
        {
            MonoSingleton<LoadingManager>.instance.ShowBlock();
            UIFlyingEnergy uiFlyingEnergy = Instantiate(_flyingEnergy, transform).GetComponent<UIFlyingEnergy>();
            if (uiFlyingEnergy != null)
            {
                Vector3 start = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").EnergyPanel.transform.position;
                uiFlyingEnergy.Flying(start, destination, -_data.cost, 1.5f);
            }
            yield return new WaitForSeconds(1.0f);
        }
        MonoSingleton<EnergyManager>.instance.UseEnergy(_data.cost);
        if (limited)
        {
            yield return new WaitForSeconds(0.5f);
            MonoSingleton<LoadingManager>.instance.HideBlock();
        }
        isLocked = false;
        if (OnClickOK != null)
        {
            OnClickOK();
        }
    }

    void OnClickReturnBtn()
    {
        if (!isLocked && OnClickReturn != null)
        {
            OnClickReturn();
        }
    }
}
