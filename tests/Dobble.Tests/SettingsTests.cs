// Settings, reset and logout, audio, the QA cheat menu, the debugger, the fake device id, the API test panels and
// analytics.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    // Debugging and the QA menu's toggle are statics a new process would start without.
    public override void Dispose()
    {
        Debugger.IsDEBUG = false;
        CheatSystem.isShow = false;
        FakeDeviceInfo.deviceId = string.Empty;
        base.Dispose();
    }

    GameInfo Game
    {
        get { return UserProfile.current.gameInfo; }
    }

    JsonNode Record(string playerId)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayFabServer.json")))["Players"][playerId];
    }

    static T Field<T>(object owner, string name)
    {
        for (System.Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(owner);
            }
        }
        throw new System.MissingFieldException(name);
    }

    string Label(string name)
    {
        return Find<Text>(name).text;
    }

    T Find<T>(string objectName) where T : Component
    {
        return (T)Taps.Find(typeof(T), objectName);
    }

    // Spends gems on the buy-energy dialog of the main menu.
    void BuyEnergyWithGems()
    {
        Game.energy = 0;
        Tap("UISceneMainMenu.OnClickAddEnergy");
        Tap("UIDialogBuyEnergy._btnGemBuy");
        Tap("UIDialogBuyEnergy._btnConfirmBuy");
        Assert.True(RunUntil(() => Game.energy > 0, 5f));
        Run(1f);
        Tap("UIDialogBuyEnergy._btnClose");
    }

    void OpenSettings()
    {
        Tap("UISceneMainMenu.OnClickSettings");
        Assert.True(IsOpen("UIDialogResetProgress"), Taps.Where());
    }

    [Fact]
    public void MusicTurnedOffInTheSettingsStaysOffAfterARestart()
    {
        StartNewGuest();
        OpenSettings();
        Assert.Equal("ON", Label("BGMLabel"));

        Tap("UIDialogResetProgress._tglBGMVolume");
        Run(0.2f);
        Assert.Equal("OFF", Label("BGMLabel"));
        Assert.Equal(-80f, AudioManager.Instance.BGMVolume);

        Restart();
        Assert.Equal(-80f, AudioManager.Instance.BGMVolume);
        Assert.Equal(0f, AudioManager.Instance.SFXVolume);
        OpenSettings();
        Assert.Equal("OFF", Label("BGMLabel"));
        Assert.Equal("ON", Label("SFXLabel"));

        Tap("UIDialogResetProgress._tglBGMVolume");
        Run(0.2f);
        Assert.Equal(0f, PlayerPrefs.GetFloat("BGMVolume"));
    }

    [Fact]
    public void ResetProgressReturnsToTheLoginWithAFreshProfileOnTheSameDevice()
    {
        StartNewGuest();
        string id = UserProfile.current.account.id;
        string profileFile = Path.Combine(Application.persistentDataPath, string.Format("profile_{0}_{1}.json", ServerConfig.ServerId, id));
        Assert.True(File.Exists(profileFile));
        BuyEnergyWithGems();
        Assert.Equal(50 - GameConfig.GetValue<int>("GemCostForEnergy"), (int)Record(id)["VirtualCurrency"]["HC"]);

        OpenSettings();
        Tap("UIDialogResetProgress._cleanBtn");
        Assert.True(RunUntil(() => Find<UISceneLogin>() != null && Find<UISceneLogin>().interactable, 10f), "no login choice; " + Taps.Where());
        Assert.Null(UserProfile.current);
        Assert.False(File.Exists(profileFile));
        Assert.False(TutorialProgressRecorder.IsTutorialCompleted(1));

        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        Assert.True(RunUntil(() => Engine.activeScene == "MainScenes" && UserProfile.current != null, 30f), Taps.Where());
        Assert.Equal(id, UserProfile.current.account.id);
        Assert.Equal(50, (int)Record(id)["VirtualCurrency"]["HC"]);
        Assert.Equal(50, Game.gem);
    }

    [Fact]
    public void ResetProgressOfflineKeepsTheTutorialsDone()
    {
        StartNewGuest();
        OpenSettings();
        Dobble.Net.NetworkManager.instance.offline = true;
        Tap("UIDialogResetProgress._cleanBtn");
        Tap("MessageBox._btnOption2");

        Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
        Assert.NotNull(UserProfile.current);
        Assert.Equal("MainScenes", Engine.activeScene);
    }

    [Fact]
    public void LogOutGoesThroughTheLoginBackToTheSameAccount()
    {
        StartNewGuest();
        string id = UserProfile.current.account.id;
        OpenSettings();
        Tap("UIDialogResetProgress._btnLogout");
        Assert.True(RunUntil(() => Engine.activeScene == "LoginScene", 5f));

        WaitForMainMenu();
        Assert.Equal(id, UserProfile.current.account.id);
    }

    [Fact]
    public void TermsPrivacyCreditsAndSupportOpenFromTheSettings()
    {
        StartNewGuest();
        OpenSettings();

        Tap("UIDialogResetProgress._btnTermsOfUse");
        Assert.StartsWith("TERMS OF USE", string.Concat(Field<List<string>>(Find<UIDialogTerms>(), "contents")));
        Tap("UIDialogTerms.btnClose");
        Tap("UIDialogResetProgress._btnPrivacyPolicy");
        Assert.StartsWith("PRIVACY POLICY", string.Concat(Field<List<string>>(Find<UIDialogTerms>(), "contents")));
        Tap("UIDialogTerms.btnClose");
        Assert.False(IsOpen("UIDialogTerms"));

        Tap("UIDialogResetProgress._btnCredits");
        Assert.True(IsOpen("UIDialogCredits"));
        Assert.True(RunUntil(() => !IsOpen("UIDialogCredits"), 110f), "the credits did not close after their scroll");
        Assert.True(IsOpen("UIDialogResetProgress"));

        Helpshift.HelpshiftSdk.getInstance().setUserIdentifier(null);
        Tap("UIDialogResetProgress._contactUs");
        Assert.Equal(UserProfile.current.account.id, Helpshift.HelpshiftSdk.getInstance().userIdentifier);
    }

    [Fact]
    public void AudioPlaysTheListedClipsAndUnloadsTheUnusedOnes()
    {
        StartNewGuest();
        AudioSource music = Field<AudioSource>(AudioManager.Instance, "bgmAudioSource");
        Assert.Equal("m_menu", music.clip.name);
        Assert.True(music.isPlaying);

        AudioSource sound = AudioManager.Instance.PlaySFX("SFX_Button");
        AudioClip clip = sound.clip;
        Assert.Equal("SFX_Button", clip.name);
        Assert.Null(AudioManager.Instance.PlaySFX("SFX_NotInTheList"));

        Run(20f);
        Assert.Equal(AudioDataLoadState.Unloaded, clip.loadState);
        Assert.Null(Field<Dictionary<string, AudioClip>>(AudioManager.Instance, "audioClips")["SFX_Button"]);
        Assert.Equal(AudioDataLoadState.Loaded, music.clip.loadState);
    }

    [Fact]
    public void TheCheatMenuOpensOnlyWhenDebuggingAndItsGoldReachesProfileAndServer()
    {
        StartNewGuest();
        Tap("gui Cheat for QA");
        Assert.Null(Find<UICheatMenu>());

        Debugger.IsDEBUG = true;
        Tap("gui Cheat for QA");
        Assert.NotNull(Find<UICheatMenu>());
        string id = UserProfile.current.account.id;
        int gold = Game.gold, serverGold = (int)Record(id)["VirtualCurrency"]["SC"];

        Tap("UICheatAddGold._btn_1000_gold");
        Assert.True(RunUntil(() => Game.gold != gold, 5f));
        Assert.Equal(gold + 1000, Game.gold);
        Assert.Equal(serverGold + 1000, (int)Record(id)["VirtualCurrency"]["SC"]);

        Tap("gui Cheat for QA");
        Run(0.1f);
        Assert.Null(Find<UICheatMenu>());
    }

    [Fact]
    public void TheCheatPanelsAddEnergyAndPickTheAIDobbleAndTwoDifferentPowers()
    {
        StartNewGuest();
        Debugger.IsDEBUG = true;
        Tap("gui Cheat for QA");
        int energy = Game.energy;
        Tap("UICheatAddEnergy._btn_5_energy");
        Assert.Equal(energy + 5, Game.energy);

        UICheatAiPVPDobbleSelect select = Find<UICheatAiPVPDobbleSelect>();
        AIController ai = BattleManager.Instance.aiController;
        Dropdown dobbles = Field<Dropdown>(select, "_dobble");
        Assert.Equal("NULL", dobbles.options[0].text);
        Tap("UICheatAiPVPDobbleSelect._dobble 1");
        string dobble = Field<Dictionary<string, string>>(select, "dobbles")[dobbles.options[1].text];
        Assert.Equal(dobble, ai.AiEquipedDobble.ToString());

        Tap("UICheatAiPVPDobbleSelect._power_1 1");
        Assert.NotEqual(PowerCardID.NULL, ai.AiEquipedPower_1);
        Tap("UICheatAiPVPDobbleSelect._power_2 1");
        Assert.Equal(PowerCardID.NULL, ai.AiEquipedPower_2);
        Assert.Equal(0, Field<Dropdown>(select, "_power_2").value);
    }

    [Fact]
    public void TheDebuggerWritesItsLogFileOnlyWhenDebugging()
    {
        string logFile = Path.Combine(dataFolder, "log.txt");
        Debugger.Log("not debugging");
        Run(0.1f);
        Engine.Reset(dataFolder);
        Assert.False(File.Exists(logFile));

        Debugger.IsDEBUG = true;
        Debugger.Log("debugging");
        Run(0.1f);
        Engine.Reset(dataFolder);
        Assert.Contains("debugging", File.ReadAllText(logFile));
        Assert.DoesNotContain("not debugging", File.ReadAllText(logFile));
    }

    [Fact]
    public void InDebugTheDeviceEditorHoldsTheLoginAndItsSavedFakeIdSignsIn()
    {
        FakeDeviceInfo.deviceId = "123456789012";
        FakeDeviceInfo.Save();
        Debugger.IsDEBUG = true;
        StartGame();
        Assert.True(RunUntil(() => Find<FakeDeviceInfoEditor>() != null, 5f));
        Tap("gui Edit");
        Run(5f);
        Assert.False(Find<UISceneLogin>().interactable);
        Tap("gui Cancel");
        Tap("gui Go");

        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        WaitForMainMenu();
        Assert.Equal("123456789012", (string)Record(UserProfile.current.account.id)["DeviceId"]);
    }

    [Fact]
    public void TheFacebookTestPanelRegistersAndLogsInOnTheServer()
    {
        StartNewGuest();
        FacebookTest panel = new GameObject("FacebookTest").AddComponent<FacebookTest>();
        typeof(FacebookTest).GetField("username", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, "tester");
        typeof(FacebookTest).GetField("password", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, "secret12");
        typeof(FacebookTest).GetField("email", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, "tester@example.com");

        Tap("gui Register");
        Run(1f);
        string id = Field<string>(panel, "userId");
        Assert.False(string.IsNullOrEmpty(id));
        Assert.Equal("tester", (string)Record(id)["Username"]);
    }

    [Fact]
    public void AnalyticsRecordsEventsWithTheLifetimeHeaderKeptOverARestart()
    {
        StartNewGuest();
        BuyEnergyWithGems();
        int cost = GameConfig.GetValue<int>("GemCostForEnergy");

        Restart();
        Assert.Equal(cost, Game.trackLtdHeaderDic[TrackManager.GEM_SPENT_LTD]);
        OpenSettings();
        JsonNode settings = File.ReadAllLines(Path.Combine(dataFolder, "Analytics.log")).Select(l => JsonNode.Parse(l))
            .Last(e => (string)e["name"] == "navigation" && (string)e["data"]["to"] == "SETTING");
        Assert.Equal("MAIN_MENU", (string)settings["data"]["from"]);
        Assert.Equal(cost, (int)settings["data"][TrackManager.GEM_SPENT_LTD]);
    }
}
