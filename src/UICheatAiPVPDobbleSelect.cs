/*
 * Lets a tester pick, from three dropdowns, the character and the two powers an AI opponent will
 * use. SetAiController fills the dropdowns from the battle data manager's entries flagged
 * isShowInCollection and puts a "NULL" entry first. It then selects the entries that match the
 * AI's current choices, falling back to "NULL". Each dropdown change turns the chosen label into a
 * data ID through a name-to-ID dictionary, maps that ID to an enum, and writes it back to the
 * AIController. The two power dropdowns are not allowed to hold the same non-NULL entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICheatAiPVPDobbleSelect : MonoBehaviour
{
    [SerializeField]
    private Dropdown _dobble;
    [SerializeField]
    private Dropdown _power_1;
    [SerializeField]
    private Dropdown _power_2;

    /// <summary>
    /// Maps each dropdown label (a display name) to its data ID. Because labels are the keys, two
    /// shown entries with the same name make Add throw.
    /// </summary>
    private Dictionary<string, string> dobbles = new Dictionary<string, string>();
    private Dictionary<string, string> powers = new Dictionary<string, string>();
    /// <summary>
    /// The controller that the handlers edit. It has to be set through SetAiController before any
    /// dropdown change, because every handler dereferences it.
    /// </summary>
    private AIController _aiController;

    private string _currDobbleID;
    private string _currPowerID_1;
    private string _currPowerID_2;

    private void Start()
    {
        _dobble.onValueChanged.AddListener(OnDobbleSelectChange);
        _power_1.onValueChanged.AddListener(OnPower1SelectChange);
        _power_2.onValueChanged.AddListener(OnPower2SelectChange);
    }

    /// <summary>
    /// Stores the controller first, so any onValueChanged callbacks raised when the dropdown values
    /// are set below already have a target. Then it builds each option list and selects the AI's
    /// current entry.
    /// </summary>
    public void SetAiController(AIController aiController)
    {
        _aiController = aiController;

        List<string> _dobbleNames = new List<string>();
        dobbles.Clear();

        // "NULL" sits at index 0, so a fallback to index 0 means no dobble is chosen.
        _dobbleNames.Add("NULL");
        dobbles.Add("NULL", "NULL");


        foreach (var item in MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobbleCharacterDictionary.Keys)
        {
            if (MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobbleCharacterDictionary[item].isShowInCollection)
            {
                dobbles.Add(MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobbleCharacterDictionary[item].name, item);
                _dobbleNames.Add(MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobbleCharacterDictionary[item].name);
            }

        }

        _dobble.AddOptions(_dobbleNames);

        var i = 0;

        // Finds the index whose ID equals the AI's current dobble. For example, with options NULL,
        // A→Dobble_1 and B→Dobble_3 and an AI holding Dobble_3, the loop stops at i = 2. With no
        // match, i ends equal to Count.
        for (i = 0; i < _dobbleNames.Count; i++)
        {
            if (dobbles[_dobbleNames[i]] == _aiController.AiEquipedDobble.ToString())
                break;
        }

        if (i == _dobbleNames.Count)
            i = 0;

        // Assigning a different value makes the Dropdown raise onValueChanged, which runs
        // OnDobbleSelectChange if Start has already registered it.
        _dobble.value = i;
        _currDobbleID = dobbles[_dobble.options[_dobble.value].text];



        List<string> _powerNames = new List<string>();
        powers.Clear();

        _powerNames.Add("NULL");
        powers.Add("NULL", "NULL");

        foreach (var item in MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobblePowerDictionaryForCollection.Keys)
        {
            if (MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobblePowerDictionaryForCollection[item].isShowInCollection)
            {
                // The label is the name of the level-1 power-up entry for the skill that
                // dobblePowerDictionary gives for this key.
                var _name = MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobblePowerUpDictionary[new Skill_ID_Level(MonoSingleton<DobbleInBattle>.instance.dobbleDataManager.dobblePowerDictionary[item], 1)].name;
                powers.Add(_name, item);
                _powerNames.Add(_name);
            }

        }

        // Both power dropdowns get the same list, so equal indexes mean the same power, which the
        // duplicate check in the handlers relies on.
        _power_1.AddOptions(_powerNames);
        _power_2.AddOptions(_powerNames);


        for (i = 0; i < _powerNames.Count; i++)
        {
            if (powers[_powerNames[i]] == _aiController.AiEquipedPower_1.ToString())
                break;
        }

        if (i == _powerNames.Count)
            i = 0;

        _power_1.value = i;
        _currPowerID_1 = powers[_power_1.options[_power_1.value].text];

        // Same search as above, run for the second power slot.
        for (i = 0; i < _powerNames.Count; i++)
        {
            if (powers[_powerNames[i]] == _aiController.AiEquipedPower_2.ToString())
                break;
        }

        if (i == _powerNames.Count)
            i = 0;

        _power_2.value = i;
        _currPowerID_2 = powers[_power_2.options[_power_2.value].text];
    }

    public void OnDobbleSelectChange(int value)
    {
        // Reads the label of the selected option rather than the value argument, then maps label →
        // ID → enum.
        _currDobbleID = dobbles[_dobble.options[_dobble.value].text];
        _aiController.AiEquipedDobble = SwitchDobbleToEDobbleCardID(_currDobbleID);
    }

    /// <summary>
    /// Maps a dobble ID string to its enum. "NULL" and any ID not listed give DobbleCardID.NULL.
    /// </summary>
    DobbleCardID SwitchDobbleToEDobbleCardID(string dobbleID)
    {
        DobbleCardID id = DobbleCardID.NULL;

        switch (dobbleID)
        {
            case "NULL":
                id = DobbleCardID.NULL;
                break;
            case "Dobble_1":
                id = DobbleCardID.Dobble_1;
                break;
            case "Dobble_2":
                id = DobbleCardID.Dobble_2;
                break;
            case "Dobble_3":
                id = DobbleCardID.Dobble_3;
                break;
            case "Dobble_4":
                id = DobbleCardID.Dobble_4;
                break;
            case "Dobble_5":
                id = DobbleCardID.Dobble_5;
                break;
            case "Dobble_6":
                id = DobbleCardID.Dobble_6;
                break;
            case "Dobble_7":
                id = DobbleCardID.Dobble_7;
                break;
            case "Dobble_8":
                id = DobbleCardID.Dobble_8;
                break;
            case "Dobble_9":
                id = DobbleCardID.Dobble_9;
                break;
            case "Dobble_10":
                id = DobbleCardID.Dobble_10;
                break;
            case "Dobble_12":
                id = DobbleCardID.Dobble_12;
                break;
            default:
                id = DobbleCardID.NULL;
                break;
        }

        return id;
    }

    public void OnPower1SelectChange(int value)
    {
        // If power 1 now matches power 2 on a non-NULL entry, power 1 is reset to NULL. For
        // example, with power 2 at index 3 and power 1 changed to 3, power 1 becomes 0. Setting
        // the value raises onValueChanged again, so this handler runs once more with index 0
        // before continuing.
        if (_power_1.value == _power_2.value && _power_1.value != 0 && _power_2.value != 0)
        {
            _power_1.value = 0;
        }

        _currPowerID_1 = powers[_power_1.options[_power_1.value].text];
        _aiController.AiEquipedPower_1 = SwitchPowerToEPowerCardID(_currPowerID_1);
    }


    public void OnPower2SelectChange(int value)
    {
        // The mirror rule for slot 2: the slot that was just changed is the one cleared, and the
        // other keeps its power.
        if (_power_2.value == _power_1.value && _power_1.value != 0 && _power_2.value != 0)
        {
            _power_2.value = 0;
        }

        _currPowerID_2 = powers[_power_2.options[_power_2.value].text];
        _aiController.AiEquipedPower_2 = SwitchPowerToEPowerCardID(_currPowerID_2);
    }

    /// <summary>
    /// Maps a power ID string to its enum. "NULL" and any ID not listed give PowerCardID.NULL.
    /// </summary>
    PowerCardID SwitchPowerToEPowerCardID(string powerID)
    {
        PowerCardID id = PowerCardID.NULL;

        switch (powerID)
        {
            case "NULL":
                id = PowerCardID.NULL;
                break;
            case "Power_1":
                id = PowerCardID.Power_1;
                break;
            case "Power_2":
                id = PowerCardID.Power_2;
                break;
            case "Power_3":
                id = PowerCardID.Power_3;
                break;
            case "Power_4":
                id = PowerCardID.Power_4;
                break;
            case "Power_5":
                id = PowerCardID.Power_5;
                break;
            case "Power_6":
                id = PowerCardID.Power_6;
                break;
            case "Power_7":
                id = PowerCardID.Power_7;
                break;
            case "Power_8":
                id = PowerCardID.Power_8;
                break;
            case "Power_9":
                id = PowerCardID.Power_9;
                break;
            case "Power_10":
                id = PowerCardID.Power_10;
                break;
            default:
                id = PowerCardID.NULL;
                break;
        }

        return id;
    }

    int SwitchDobbleToValue(DobbleCardID dobble)
    {
        var value = 0;

        switch (dobble)
        {
            case DobbleCardID.NULL:
                value = 0;
                break;
            case DobbleCardID.Dobble_1:
                value = 1;
                break;
            case DobbleCardID.Dobble_2:
                value = 2;
                break;
            case DobbleCardID.Dobble_3:
                value = 3;
                break;
            case DobbleCardID.Dobble_4:
                value = 4;
                break;
            case DobbleCardID.Dobble_5:
                value = 5;
                break;
            case DobbleCardID.Dobble_6:
                value = 6;
                break;
            case DobbleCardID.Dobble_7:
                value = 7;
                break;
            case DobbleCardID.Dobble_8:
                value = 8;
                break;
            case DobbleCardID.Dobble_9:
                value = 9;
                break;
            case DobbleCardID.Dobble_10:
                value = 10;
                break;
            case DobbleCardID.Dobble_12:
                value = 11;
                break;
            default:
                break;
        }

        return value;
    }

    int SwitchPowerToValue(PowerCardID power)
    {
        var value = 0;

        switch (power)
        {
            case PowerCardID.NULL:
                value = 0;
                break;
            case PowerCardID.Power_1:
                value = 1;
                break;
            case PowerCardID.Power_2:
                value = 2;
                break;
            case PowerCardID.Power_6:
                value = 3;
                break;
            case PowerCardID.Power_8:
                value = 4;
                break;
            case PowerCardID.Power_9:
                value = 5;
                break;
            case PowerCardID.Power_10:
                value = 6;
                break;
            default:
                break;
        }

        return value;
    }
}
