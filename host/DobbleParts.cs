// What the battle scene holds for the dobbles, their skills and the tricks, wired to their prefabs as the scene file would be.
using UnityEngine;
using UnityEngine.UI;
using static Fields;

public static class DobbleParts
{
    public static void Build(BattleManager battleManager, GameObject battleSession)
    {
        // The dobbles' battle UI is the battle screen's: DobbleInBattle wakes up once it points there.
        GameObject root = new GameObject("DobbleInBattle");
        root.SetActive(false);
        DobbleInBattle dobbleInBattle = root.AddComponent<DobbleInBattle>();
        DestroyBlank(dobbleInBattle, "uidobbleInBattle", battleSession.GetComponentInChildren<UIManagerForBattle>(true).uiDobbleInbattle);
        dobbleInBattle.dobbleDataManager = DobbleDataManager.instance;
        dobbleInBattle.blackHole = dobbleInBattle.blackHole1 = Prefab("Prefabs/RecoverBlackHole");
        dobbleInBattle.ringVFX = Prefab("Prefabs/LinkRing");
        dobbleInBattle.lineVFX = Prefab("Prefabs/LinkLine");
        Set(battleManager, "dobbleInBattle", dobbleInBattle);
        FillLights(dobbleInBattle.gambleLightCtrl, dobbleInBattle.gambleLightCtrl.gambleLight1_list);
        FillLights(dobbleInBattle.gambleLightCtrl, dobbleInBattle.gambleLightCtrl.gambleLight2_list);

        UIDobbleInBattle ui = dobbleInBattle.uidobbleInBattle;
        Set(ui, "dobbleInBattle", dobbleInBattle);
        Set(ui, "dobbleSkillPrefab", Prefab("Prefabs/DobbleSkill"));
        Set(ui, "bossSkillPrefab", Prefab("Prefabs/BossSkill"));
        Set(ui, "aiDobbleSkill", Prefab("Prefabs/AiDobbleSkill"));
        Set(ui, "furyBarPrefab", Prefab("Prefabs/FuryProfessorBar"));
        ((Component)Get(ui, "gambleText")).gameObject.AddComponent<CanvasGroup>();
        ((Component)Get(ui, "gambleBlackMask")).gameObject.AddComponent<CanvasGroup>();

        // The battle's other holders of the dobbles' UI point at it (the battle wakes once they do).
        DestroyBlank(battleManager.aiController, "uiDobbleInBattle", ui);
        DestroyBlank(battleManager.aiController, "uiAiDobbleCharacter", ui.uiAiDobbleCharacter);
        DestroyBlank(Get(battleManager, "battleStartCountdown"), "uiDobbleInBattle", ui);
        DestroyBlank(battleManager.trickManager, "_uiDobbleInBattle", ui);
        DestroyBlank(battleManager.trickManager, "_uiDobbleCharacterInBattle", ui.uiDobbleCharacter);

        TrickManager trickManager = battleManager.trickManager;
        WireTricks(trickManager);
        Set(trickManager, "symbolFilteredProbability", 0.5f);
        Set(trickManager, "symbolFilteredColor", new Color(0.2f, 0.2f, 0.2f));
        Set(trickManager, "symbolScaledProbability", 0.5f);

        Prefab("Prefabs/TrickCollector").GetComponent<UITrickSymbolCollector>().trickItemPrefab = Prefab("Prefabs/TrickItem");
        // The player's and the opponent's dobble tricks share the prefab's one trick symbol.
        TrickManagerPVP[] pvps = Prefab("TrickManagerPVP").GetComponents<TrickManagerPVP>();
        foreach (TrickManagerPVP pvp in pvps)
        {
            WireTricks(pvp);
            Set(pvp, "trickCollectorPrefab", Prefab("Prefabs/TrickCollector"));
            if (pvp._trickSymbolManager != pvps[0]._trickSymbolManager)
            {
                DestroyBlank(pvp, "_trickSymbolManager", pvps[0]._trickSymbolManager);
            }
        }
        root.SetActive(true);
        battleManager.transform.parent.gameObject.SetActive(true);
    }

    // Points a field at the scene's object instead of the blank one the engine gave it, which goes before it wakes.
    static void DestroyBlank(object target, string name, Component real)
    {
        Component blank = (Component)Get(target, name);
        if (blank != null)
        {
            Object.DestroyImmediate(blank.gameObject);
        }
        Set(target, name, real);
    }

    static void WireTricks(TrickManager trickManager)
    {
        trickManager.inkTopPrefab = trickManager.inkBottomPrefab = Prefab("Prefabs/TrickInk");
        trickManager.bigGhost = Prefab("Prefabs/TrickBigGhost");
        trickManager.darkRing = Prefab("Prefabs/DarkRing");
        if (trickManager.SwitchButton.GetComponent<Button>() == null)
        {
            trickManager.SwitchButton.AddComponent<Image>();
            trickManager.SwitchButton.AddComponent<Button>();
        }
    }

    // The gamble's lights around the screen, hidden until it lights them.
    static void FillLights(DobbleSkillGambleLightCtrl ctrl, System.Collections.Generic.List<GameObject> lights)
    {
        while (lights.Count < 40)
        {
            GameObject light = new GameObject("GambleLight");
            light.transform.SetParent(ctrl.transform, false);
            light.AddComponent<ParticleSystem>();
            light.SetActive(false);
            lights.Add(light);
        }
    }

    static GameObject Prefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }
}
