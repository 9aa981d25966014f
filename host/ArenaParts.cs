// What the arena's prefabs hold besides their root components, as the prefab files would: the arena page's pages and
// dialogs that start hidden, the star box's states, the battle-box slots, the unlocked dobbles' images, text outlines,
// the result dialog's slots, the key reward boxes and their help's pages, the box info dialogs' texts and the fight tip's
// button labels.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class ArenaParts
{
    static readonly string[] Hidden =
    {
        "uiLayoutPVPRecordPage", "uiLayoutPVPLoading", "uiLayoutArenaLoading", "uiLayoutPVPArena",
        "uiDialogLevelUp", "uiDialogArenaChange", "uiDialogPVPMessage",
    };

    public static void Build()
    {
        UISceneTournament scene = Resources.Load<GameObject>("UISceneTournament").GetComponent<UISceneTournament>();
        foreach (string name in Hidden)
        {
            ((Component)Get(scene, name)).gameObject.SetActive(false);
        }

        // The record page shares the page's footer (the page gives it), so it holds no footer of its own.
        if (scene.uiLayoutPVPRecordPage._uiFooter != null)
        {
            Object.DestroyImmediate(scene.uiLayoutPVPRecordPage._uiFooter.gameObject);
        }

        GameObject levelUpLight = (GameObject)Get(scene.uiDialogLevelUp, "_goVFXLight");
        if (levelUpLight.GetComponent<ParticleSystem>() == null)
        {
            levelUpLight.AddComponent<ParticleSystem>();
        }

        foreach (string name in new[] { "_btnYes", "_btnCancel" })
        {
            Button button = (Button)Get(scene.uiDialogPVPMessage, name);
            if (button.GetComponentInChildren<Text>(true) == null)
            {
                New("Text", button.transform).AddComponent<Text>();
            }
        }

        UIDialogDuelResult result = Resources.Load<GameObject>("UIDialogDuelResult").GetComponent<UIDialogDuelResult>();
        if (result._btnWatchVedio.GetComponentInChildren<LocalText>() == null)
        {
            New("Text", result._btnWatchVedio.transform).AddComponent<LocalText>();
        }
        foreach (string name in new[] { "_imgOwnSkills", "_txtOwnSkillLevels", "_gameObjOwnSkillLevels", "_imgRivalSkills", "_txtRivalSkillLevels", "_gameObjRivalSkillLevels" })
        {
            Fill(result, name, 2);
        }
        foreach (string name in new[] { "_goVFXwin", "_goVFXlose" })
        {
            GameObject vfx = (GameObject)Get(result, name);
            if (vfx.GetComponent<ParticleSystem>() == null)
            {
                vfx.AddComponent<ParticleSystem>();
            }
        }
        RectTransform vs = (RectTransform)Get(result, "_rtfVS");
        if (vs.GetComponent<Image>() == null)
        {
            vs.gameObject.AddComponent<Image>();
        }
        Fill(result, "_rtfStarList", 3);
        foreach (GameObject vfx in Fill(result, "rankStarVFXs", 3))
        {
            if (vfx.GetComponent<ParticleSystem>() == null)
            {
                vfx.AddComponent<ParticleSystem>();
            }
        }
        foreach (RectTransform reward in Fill(result, "_rtfRewardList", 5))
        {
            if (reward.Find("Image") == null)
            {
                New("Image", reward).AddComponent<Image>();
            }
        }
        foreach (string name in new[] { "_txtPlayerScore", "_txtPlayerName", "_txtOwnDobbleLevel", "_txtRivalScore", "_txtRivalName", "_txtRivalDobbleLevel" })
        {
            Outlined((Text)Get(result, name));
        }

        UIDialogBoxOpening keyBoxes = Resources.Load<GameObject>("UIDialogBoxOpening").GetComponent<UIDialogBoxOpening>();
        Fill(keyBoxes, "rewardList", 9);
        RectTransform topRewards = (RectTransform)Get(keyBoxes, "_rtfTopRewardRoot");
        if (topRewards.GetComponent<VerticalLayoutGroup>() == null)
        {
            topRewards.gameObject.AddComponent<VerticalLayoutGroup>();
        }

        // The key rewards' help: a text a page, one a help picture (TournamentController gives four).
        Fill(Resources.Load<GameObject>("UIDialogKeyRewardHelp").GetComponent<UIDialogKeyRewardHelp>(), "_goTextList", 4);

        // The box info dialogs' texts: one box a dialog (a battle box, an arena's star box).
        UIDialogArenaEarnBoxInfo earnBoxInfo = Resources.Load<GameObject>("UIDialogArenaEarnBoxInfo").GetComponent<UIDialogArenaEarnBoxInfo>();
        foreach (string name in new[] { "_txtTitleNameList", "_txtGoldNumList", "_txtCardNumList" })
        {
            Fill(earnBoxInfo, name, 1);
        }
        UIDialogArenaBoxInfo arenaBoxInfo = Resources.Load<GameObject>("UIDialogArenaBoxInfo").GetComponent<UIDialogArenaBoxInfo>();
        foreach (string name in new[] { "_txtTitleNameList", "_txtGoldNumList", "_txtCardNumList", "_txtGemNumList" })
        {
            Fill(arenaBoxInfo, name, 1);
        }

        UIControlTopRewardCell topReward = Resources.Load<GameObject>("UIControlTopRewardCell").GetComponent<UIControlTopRewardCell>();
        if (topReward._rtfReward.GetComponent<Image>() == null)
        {
            topReward._rtfReward.gameObject.AddComponent<Image>();
        }

        UIControlTournamentBattleCell battleCell = Resources.Load<GameObject>("UIControlTournamentBattleCell").GetComponent<UIControlTournamentBattleCell>();
        foreach (string name in new[] { "_txtResult", "_txtRivalNickName", "_txtDuelPointResult" })
        {
            Outlined((Text)Get(battleCell, name));
        }

        UILayoutPVPMainPage mainPage = scene.uiLayoutPVPMainPage;
        foreach (string name in new[] { "_imgUnlockDobblesNew", "_imgUnlockDobbleBg" })
        {
            List<Image> images = (List<Image>)Get(mainPage, name);
            while (images.Count < 3)
            {
                GameObject holder = New(name + " " + images.Count, mainPage.transform);
                images.Add(New("Image", holder.transform).AddComponent<Image>());
            }
        }
        foreach (string name in new[] { "_txtArenaName0", "_txtArenaIndex" })
        {
            Outlined((Text)Get(mainPage, name));
        }

        // The star box's states sit deeper than blank art reaches: each gets its own.
        UIControlTournamentBox box = (UIControlTournamentBox)Get(mainPage, "_uiBox");
        Replace<UIControlNormalState>(box, "_normalState");
        Replace<UIControlOpenState>(box, "_openState");
        Replace<UIControlCooldownState>(box, "_cooldownState");

        List<UIControlEarnBoxCell> slots = (List<UIControlEarnBoxCell>)Get(scene.uiLayoutPVPBoxEarn, "uiEarnBoxs");
        while (slots.Count < 4)
        {
            slots.Add(New("Slot" + (slots.Count + 1), scene.uiLayoutPVPBoxEarn.transform).AddComponent<UIControlEarnBoxCell>());
        }
    }

    // A serialized list filled with count blank parts of its element type, as the prefab's art would hold.
    static System.Collections.IList Fill(Component owner, string field, int count)
    {
        System.Collections.IList list = (System.Collections.IList)Get(owner, field);
        System.Type element = list.GetType().GetGenericArguments()[0];
        while (list.Count < count)
        {
            GameObject go = New(field + " " + list.Count, owner.transform);
            list.Add(element == typeof(GameObject) ? (object)go : element == typeof(RectTransform) ? go.transform : go.AddComponent(element));
        }
        return list;
    }

    static void Outlined(Text text)
    {
        if (text.GetComponent<Outline>() == null)
        {
            text.gameObject.AddComponent<Outline>();
            text.gameObject.AddComponent<Shadow>();
        }
    }

    static void Replace<T>(Component owner, string field) where T : Component
    {
        Component old = (Component)Get(owner, field);
        if (old.GetComponentsInChildren<Transform>(true).Length > 1)
        {
            return;
        }
        GameObject go = New(field, owner.transform);
        Set(owner, field, go.AddComponent<T>());
        Object.DestroyImmediate(old.gameObject);
    }
}
