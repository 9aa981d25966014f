using UnityEngine;

// The cheat menu prefab's root: its panels add currencies and pick the AI PVP dobble.
public class UICheatMenu : MonoBehaviour
{
    public UICheatAiPVPDobbleSelect aiPVPDobbleSelect;
}
