// What each scene holds: its builder creates the scene's root objects and components, as the scene file would.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("LoginScene", BuildLoginScene);
        Engine.RegisterScene("MainScenes", BuildMainScenes);
    }

    static void BuildLoginScene()
    {
        new GameObject("UIManager").AddComponent<UIManager>();
        LoadingManager loading = LoadingManager.instance;
        LoginManager login = LoginManager.instance;
        new GameObject("UISceneLogin").AddComponent<UISceneLogin>();
    }

    static void BuildMainScenes()
    {
        new GameObject("UIManager").AddComponent<UIManager>();
        new GameObject("AudioManager").AddComponent<AudioManager>();
        GameObject battleSession = new GameObject("BattleSession");
        battleSession.SetActive(false);
        DobbleParts.Build(BattleParts.Build(battleSession), battleSession);
        // the battle wakes and starts with the scene, then hides until a battle (a quit battle's coroutines stop with it)
        battleSession.AddComponent<HideOnStart>();
        battleSession.SetActive(true);
        new GameObject("GameManager").AddComponent<GameManager>().battleSession = battleSession;
        MainMenuParts.Build();
        PveParts.Build();
        ShopParts.Build();
        ArenaParts.Build();
        EventParts.Build();
        DailySoloParts.Build();
        SettingsParts.Build();
        FriendParts.Build();
    }
}
