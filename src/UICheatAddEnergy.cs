/*
 * A debug panel with three buttons that set the player's energy to zero or raise it by 1 or 5, all
 * through UserProfileManager.ModifyEnergy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICheatAddEnergy : MonoBehaviour
{
    [SerializeField]
    private Button _btn_clear;
    [SerializeField]
    private Button _btn_1_energy;
    [SerializeField]
    private Button _btn_5_energy;
	
	void Start ()
    {
        _btn_clear.onClick.AddListener(OnClick_Clear);
        _btn_1_energy.onClick.AddListener(OnClick_1_Energy);
        _btn_5_energy.onClick.AddListener(OnClick_5_Energy);
	}
	
    void OnClick_Clear()
    {
        AddEnergy(-UserProfileManager.instance.energy);
    }

    void OnClick_1_Energy()
    {
        AddEnergy(1);
    }

    void OnClick_5_Energy()
    {
        AddEnergy(5);
    }

    void AddEnergy(int energy)
    {
        UserProfileManager.instance.ModifyEnergy(energy);
    }
}
