// What the settings dialog's prefab holds besides its root component, as the prefab file would: the music and sound
// toggles' images and labels. And MainScenes' QA cheat system with its menu prefab; its AI controller is the battle's
// (the setter nothing in src calls).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class SettingsParts
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Build()
    {
        UIDialogResetProgress settings = Resources.Load<GameObject>("UIDialogResetProgress").GetComponent<UIDialogResetProgress>();
        foreach (string name in new[] { "_tglBGMVolume", "_tglSFXVolume" })
        {
            // the label reads ON or OFF: show Text@BGMLabel
            Button toggle = (Button)typeof(UIDialogResetProgress).GetField(name, Members).GetValue(settings);
            if (toggle.targetGraphic == null)
            {
                toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
                GameObject label = new GameObject(name.Substring(4, 3) + "Label");
                label.transform.SetParent(toggle.transform, false);
                label.AddComponent<Text>();
            }
        }

        CheatSystem cheat = new GameObject("CheatSystem").AddComponent<CheatSystem>();
        FieldInfo prefab = typeof(CheatSystem).GetField("cheatMenuPrefab", Members);
        Object.DestroyImmediate((GameObject)prefab.GetValue(cheat));
        prefab.SetValue(cheat, Resources.Load<GameObject>("UICheatMenu"));
        cheat.AiController = BattleManager.Instance.aiController;
    }
}
