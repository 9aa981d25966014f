// What the shop, box and collection prefabs hold besides their root components, as the prefab files would: badge
// numbers inside their badges, icon and end-point lists, the prefabs they instantiate, the opening box's parts.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class ShopParts
{
    public static void Build()
    {
        Fill(Root("UIControlBoxItem", typeof(UIControlBoxItem)), "_imgIconList", 3);
        Fill(Root("UIControlGoldItem", typeof(UIControlGoldItem)), "_imgIconList", 3);
        Fill(Root("DialogBuyBox", typeof(DialogBuyBox)), "_imgGOList", 3);
        Fill(Root("DialogBuyGold", typeof(DialogBuyGold)), "_imgGOList", 3);
        LevelBar(Root("UIControlCardSale", typeof(UIControlCardSale)), "_levelBar");
        Component buyCard = Root("DialogBuyCard", typeof(DialogBuyCard));
        LevelBar(buyCard, "_levelBar");
        Stars(buyCard);
        LevelBar(Root("UIControlCardItem", typeof(UIControlCardItem)), "_levelBar");
        Set(Root("UIPanelSpecialPrompt", typeof(UIPanelSpecialPrompt)), "_itemPrefab", Resources.Load<GameObject>("UIControlSpecialItem"));

        Component prompt = Root("UIDialogShopPrompt", typeof(UIDialogShopPrompt));
        Set(Get(prompt, "_specialPanel"), "_itemPrefab", Resources.Load<GameObject>("UIControlSpecialItem"));
        Badge((Component)Get(prompt, "_goldPanel"), "_txtCD");
        Badge((Component)Get(prompt, "_gemPanel"), "_txtCD");

        Component openBox = Root("UISceneOpenBox", typeof(UISceneOpenBox));
        Set(openBox, "uiControlCardItemPrefab", Resources.Load<GameObject>("UIControlCardItem"));
        Fill(openBox, "_rtfFlyEndList", 4);
        Fill(openBox, "_rtfSpecialEndList", 5);
        Add<Button>(((GameObject)Get(openBox, "_goBtnOK")).transform);
        Component box = (Component)Get(openBox, "_uiControlBox");
        foreach (string boxField in new[] { "_rtfNormalbox", "_rtfBattleBox" })
        {
            Component boxArt = (Component)Get(box, boxField);
            Add<Animator>(boxArt);
            foreach (string part in new[] { "box_top", "box_top_2", "box_top_3", "box_top_4", "box_bottom" })
            {
                if (boxArt.transform.Find(part) == null)
                {
                    Add<Image>(New(part, boxArt.transform).transform);
                }
            }
        }
        foreach (string vfx in new[] { "_goOpenBoxVFX", "_goLightVFX", "_goUnLockVFX" })
        {
            Add<ParticleSystem>(((GameObject)Get(box, vfx)).transform);
        }
        foreach (string sprites in new[] { "_spListGoldBox", "_spListSilverBox", "_spListCopperBox", "_spListNormalBox", "_spListFreeBox", "_spListBattleSmallBox", "_spListBattleBigBox", "_spListBattleGientBox" })
        {
            Fill(box, sprites, 5);
        }

        foreach (System.Type panelType in new[] { typeof(UIPanelDobbleCollection), typeof(UIPanelPowerCollection) })
        {
            Component panel = Root("UISceneCollection", typeof(UISceneCollection)).GetComponentInChildren(panelType);
            Set(panel, "_cardPrefab", Resources.Load<GameObject>("UIControlCardForCollection"));
            Badge(panel, "_collectionNotificateNum");
        }
        Component collectionCard = Root("UIControlCardForCollection", typeof(UIControlCardForCollection));
        LevelBar(collectionCard, "_levelBar");
        Stars(collectionCard);
        Component cardInfo = Root("UIDialogDobbleCardInfo", typeof(UIDialogDobbleCardInfo));
        LevelBar(cardInfo, "_levelBar");
        Stars(cardInfo);
        Fill(cardInfo, "_listLevelUpSkillTxt", 3);
        Stars((Component)Get(Root("UIDialogPreview", typeof(UIDialogPreview)), "_cardTitle"));
        Component powerInfo = Root("UIDialogPowerCardInfo", typeof(UIDialogPowerCardInfo));
        LevelBar(powerInfo, "_levelBar");
        Fill(powerInfo, "_listLevelUpTxt", 3);
        Component powerLevelUp = Root("UIDialogLevelUp", typeof(UIDialogLevelUp));
        LevelBar(powerLevelUp, "_levelUpBar");
        foreach (string list in new[] { "_listLevelUpDescTxt", "_listItemBG", "_listItemBGEffect" })
        {
            Fill(powerLevelUp, list, 3);
        }
        Component levelUp = Root("UIDialogDobbleLevelUp", typeof(UIDialogDobbleLevelUp));
        LevelBar(levelUp, "_levelUpBar");
        Stars(levelUp);
        foreach (string list in new[] { "_listLevelUpDescTxt", "_listLevelUpBG", "_listLevelUpBGEffect", "_listLevelUpUpdateTxt" })
        {
            Fill(levelUp, list, 3);
        }
    }

    static void Add<T>(Component owner) where T : Component
    {
        if (owner.GetComponent<T>() == null)
        {
            owner.gameObject.AddComponent<T>();
        }
    }

    // A level bar's slider fills an image.
    static void LevelBar(Component owner, string field)
    {
        Slider slider = (Slider)Get(Get(owner, field), "_sliderBar");
        Add<Image>(slider.fillRect);
    }

    // A dobble's star row: five stars the code lights.
    static void Stars(Component owner)
    {
        Fill((Component)Get(owner, "_dobbleStar"), "_starList", 5);
    }

    static Component Root(string prefab, System.Type type)
    {
        return Resources.Load<GameObject>(prefab).GetComponent(type);
    }

    // A badge's number sits in the badge, which the code shows and hides.
    static void Badge(Component owner, string field)
    {
        Transform number = ((Component)Get(owner, field)).transform;
        if (number.parent == owner.transform)
        {
            GameObject badge = new GameObject(field + "Badge");
            badge.transform.SetParent(owner.transform, false);
            number.SetParent(badge.transform, false);
        }
    }

    // Fills a serialized list up to count: new children (each in its own row) carrying the list's component type, or blank art.
    static void Fill(Component owner, string field, int count)
    {
        IList list = (IList)Get(owner, field);
        System.Type type = list.GetType().GetGenericArguments()[0];
        while (list.Count < count)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                list.Add(System.Activator.CreateInstance(type, true));
                continue;
            }
            GameObject item = New("Item", New(field + " " + list.Count, owner.transform).transform);
            list.Add(type == typeof(GameObject) ? (object)item : item.AddComponent(type));
        }
    }
}
