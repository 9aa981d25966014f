// What the adventure screens' prefabs hold besides their root components, as the prefab files would: the chapter
// page's chapter items, the level page's scroll view, the footer's power slots and its flying energy.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class PveParts
{
    public static void Build()
    {
        UIControlChapterPage chapterPage = Resources.Load<GameObject>("UISceneStory").GetComponent<UIControlChapterPage>();
        // The second chapter's item comes first among the page's children, so a tap on a chapter item (the newest) is the first chapter's.
        List<GameObject> chapterItems = (List<GameObject>)Get(chapterPage, "_chapterItemList");
        if (chapterItems.Count == 0)
        {
            GameObject second = Child(chapterPage.transform, "Chapter 2").gameObject;
            GameObject first = Child(chapterPage.transform, "Chapter 1").gameObject;
            first.AddComponent<UIControlChapterItem>();
            second.AddComponent<UIControlChapterItem>();
            chapterItems.Add(first);
            chapterItems.Add(second);
        }

        // The level items' scroll tracker is three parents up: item, content, scroll view, page.
        UIControlLevelPage levelPage = Resources.Load<GameObject>("UISceneLevelPage").GetComponent<UIControlLevelPage>();
        ((RectTransform)Get(levelPage, "_levelItemContainer")).SetParent(((ScrollRect)Get(levelPage, "_levelItemScrollRect")).transform, false);

        UIFlyingEnergy flyingEnergy = Resources.Load<GameObject>("Prefabs/UIFlyingEnergy").GetComponent<UIFlyingEnergy>();
        Text spendNum = (Text)Get(flyingEnergy, "_spendNum");
        if (spendNum.GetComponent<CanvasGroup>() == null)
        {
            spendNum.gameObject.AddComponent<CanvasGroup>();
        }

        BuildWinDialog();

        // The battle's story display is a prefab the battle instantiates for a level with a story.
        BattleManager battleManager = BattleManager.Instance;
        Object.DestroyImmediate(((UIStoryDisplay)Get(battleManager, "uiStoryDisplayPrefab")).gameObject);
        Set(battleManager, "uiStoryDisplayPrefab", Resources.Load<GameObject>("UIStoryDisplay").GetComponent<UIStoryDisplay>());

        UIControlFooter footer = Resources.Load<GameObject>("Prefabs/UIFixedFooter").GetComponent<UIControlFooter>();
        Set(footer, "_flyingEnergy", flyingEnergy.gameObject);
        while (footer._choosePowerItem.Count < 2)
        {
            GameObject slot = new GameObject("Power " + (footer._choosePowerItem.Count + 1));
            slot.transform.SetParent(footer.transform, false);
            footer._choosePowerItem.Add(slot.AddComponent<UIControlSelectedPowerEquip>());
        }
    }

    // The win dialog's box: its opening effect, the reward item it throws (icon, card back, quantity, trail) and the
    // five places the items land on (a shadow and a trail each).
    static void BuildWinDialog()
    {
        UIDialogPVEWinNew win = Resources.Load<GameObject>("UIDialogPVEWinNew").GetComponent<UIDialogPVEWinNew>();
        if (((Transform[])Get(win, "dropZones")).Length > 0)
        {
            return;
        }
        ((GameObject)Get(win, "boxOpenVFXObj")).AddComponent<ParticleSystem>();
        win.btnContinue.gameObject.AddComponent<Image>();

        GameObject item = Resources.Load<GameObject>("Prefabs/PVERewardItem");
        Transform loft = Child(item.transform, "Loft");
        Transform upper = Child(loft, "UpperLayer");
        Child(upper, "ItemIcon").gameObject.AddComponent<Image>();
        Child(upper, "CardBG").gameObject.AddComponent<Image>();
        Child(upper, "Quantity").gameObject.AddComponent<Text>();
        Child(loft, "item_trail").gameObject.AddComponent<ParticleSystem>();
        Set(win, "boxItemPrefab", item);

        Transform[] dropZones = new Transform[5];
        for (int i = 0; i < dropZones.Length; i++)
        {
            dropZones[i] = Child(win.transform, "DropZone" + i);
            Child(dropZones[i], "Shadow").gameObject.AddComponent<CanvasGroup>();
            dropZones[i].gameObject.AddComponent<TrailRenderer>();
        }
        Set(win, "dropZones", dropZones);
    }

    static Transform Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child.transform;
    }
}
