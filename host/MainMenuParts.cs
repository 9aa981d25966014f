// What the main menu's prefab holds besides its root component, as the prefab file would: the badges holding the
// collection and shop counters, the adventure button's canvas group, and the flashes of the five big buttons.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class MainMenuParts
{
    public static void Build()
    {
        UISceneMainMenu menu = Resources.Load<GameObject>("UISceneMainMenu").GetComponent<UISceneMainMenu>();
        foreach (string name in new[] { "_collectionNotificateNum", "_shopNotificateNum" })
        {
            Text counter = (Text)Get(menu, name);
            if (counter.transform.parent == menu.transform)
            {
                GameObject badge = new GameObject(name + " badge");
                badge.transform.SetParent(menu.transform, false);
                counter.transform.SetParent(badge.transform, false);
            }
        }
        Button adventure = (Button)Get(menu, "_btnAdventure");
        if (adventure.GetComponent<CanvasGroup>() == null)
        {
            adventure.gameObject.AddComponent<CanvasGroup>();
        }
        FieldInfo flashes = menu.GetType().GetField("buttonFlashAnimators", BindingFlags.Instance | BindingFlags.NonPublic);
        if (((Animator[])flashes.GetValue(menu)).Length == 0)
        {
            Animator[] animators = new Animator[5];
            for (int i = 0; i < animators.Length; i++)
            {
                GameObject flash = new GameObject("Flash " + i);
                flash.transform.SetParent(menu.transform, false);
                animators[i] = flash.AddComponent<Animator>();
            }
            flashes.SetValue(menu, animators);
        }
    }
}
