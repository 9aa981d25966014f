// What MainScenes holds for the battle, as the scene file would, inside the battle session: the battle root with its background
// and camera, the BattleManager (with its FuryModeController), the battle screen (UIManagerForBattle), and the
// start countdown's clip, whose animation events end the 3-2-1.
using System.Collections.Generic;
using UnityEngine;

public static class BattleParts
{
    public static BattleManager Build(GameObject battleSession)
    {
        GameObject battle = new GameObject("Battle");
        battle.transform.SetParent(battleSession.transform, false);
        battle.SetActive(false); // wakes once DobbleParts has wired the dobbles' parts into it
        GameObject background = new GameObject("Background");
        background.transform.SetParent(battle.transform, false);
        new GameObject("BackgroudCover").transform.SetParent(background.transform, false);
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.SetParent(battle.transform, false);

        GameObject managerGO = new GameObject("BattleManager");
        managerGO.transform.SetParent(battle.transform, false);
        managerGO.AddComponent<FuryModeController>();
        BattleManager battleManager = managerGO.AddComponent<BattleManager>();
        // the duel's trick managers are not in the scene: BattleManager loads their prefab when a duel needs them
        Object.DestroyImmediate(battleManager.trickManagerPVP.gameObject);
        Object.DestroyImmediate(battleManager.trickManagerPVPOpponent.gameObject);
        battleManager.trickManagerPVP = null;
        battleManager.trickManagerPVPOpponent = null;
        BattleStartCountdown countdown = (BattleStartCountdown)typeof(BattleManager)
            .GetField("battleStartCountdown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(battleManager);
        countdown.gameObject.AddComponent<BattleStartCountdownClip>();

        GameObject ui = new GameObject("UIManagerForBattle");
        ui.transform.SetParent(battleSession.transform, false);
        UIManagerForBattle uiManagerForBattle = ui.AddComponent<UIManagerForBattle>();
        List<GameObject> panels = uiManagerForBattle.panelList;
        while (panels.Count < 5)
        {
            GameObject panel = new GameObject("Panel" + panels.Count);
            panel.transform.SetParent(ui.transform, false);
            panels.Add(panel);
        }
        new GameObject("TimeScoreBar").transform.SetParent(ui.transform, false);
        return battleManager;
    }
}

// The countdown's animation: "3, 2, 1" then "Go", whose events stop the countdown and give the player the cards.
public class BattleStartCountdownClip : MonoBehaviour
{
    const float ClipLength = 3f;
    float time;

    void Update()
    {
        BattleStartCountdown countdown = GetComponent<BattleStartCountdown>();
        if (!countdown.isPlaying)
        {
            time = 0f;
            return;
        }
        if (time == 0f)
        {
            countdown.PlayAudio321();
        }
        time += Time.deltaTime;
        if (time >= ClipLength)
        {
            countdown.PlayAudioGo();
            countdown.Stop();
            countdown.Setting();
            time = 0f;
        }
    }
}

// The battle session's own start: hidden once the battle's parts have started, until a battle shows it.
public class HideOnStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
