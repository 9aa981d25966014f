// The shared test harness: a fresh data folder per test, the host's scene builders and taps, helpers to reach the main menu.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is global: no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection
{
}

[Collection("Game")]
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder;

    protected GameTest()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "dobble-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataFolder);
        Engine.Reset(dataFolder);
        Scenes.Register();
        ForgetSession();
    }

    // What a new process starts without: the game's static session state (no player logged in, no store connected,
    // no unlock waiting to be shown). Add here a static that leaks from one test into the next.
    static void ForgetSession()
    {
        UserProfile.current = null;
        IAPManager.m_StoreController = null;
        TutorialProgressRecorder.inProgressTutorialId = -1;
        TutorialProgressRecorder.inProgressStepId = -1;
        UIDialogNewUnlocked.newDobbles.Clear();
        UIDialogNewUnlocked.newPowers.Clear();
        UISceneTournament.isFromPVPResult = false;
        TournamentController.isFinishUpLoadBattleResult = true;
        UIPanelFriendList.CUR_SENDGIFT_COUNT = 0;
        UIPanelFriendList.CUR_RECEIVEGIFT_COUNT = 0;
        Facebook.Unity.FB.TestLogIn(null, null);
        EventDispatcher.Instance.RemoveAllEventListener();
    }

    public virtual void Dispose()
    {
        Environment.SetEnvironmentVariable("DOBBLE_DEVICE", null);
        Engine.Reset(dataFolder);
        try
        {
            Directory.Delete(dataFolder, true);
        }
        catch (IOException)
        {
        }
    }

    protected void Run(float seconds)
    {
        Engine.Run(seconds);
    }

    protected bool RunUntil(Func<bool> done, float maxSeconds = 60f)
    {
        return Engine.RunUntil(done, maxSeconds);
    }

    // A tap as the host reads it: "Type.Member [args]", "wait N".
    protected void Tap(string line)
    {
        Taps.Run(line);
    }

    // The active component of a type, or null.
    protected T Find<T>() where T : Component
    {
        return (T)Taps.Find(typeof(T));
    }

    protected bool IsOpen(string formId)
    {
        return UIManager.HasCreatedInstance && UIManager.instance.IsOpen(formId);
    }

    // Starts the program: LoginScene, as the host does.
    protected void StartGame()
    {
        SceneManager.LoadScene("LoginScene");
        Engine.Frame();
    }

    protected void WaitForMainMenu()
    {
        Assert.True(RunUntil(() => Engine.activeScene == "MainScenes" && Find<UISceneMainMenu>() != null), "the main menu did not open; " + Taps.Where());
    }

    // A new player on a new device: LoginScene, the guest button, its warning's OK, then the main menu and the day's
    // login reward over it, claimed unless told not. The first tutorial, which a new player starts in (PveTests plays it),
    // counts as done on the device so the main menu stays, and so do those a level-1 player meets in the arena (12 and
    // 17 come at levels 2 and 3; ArenaTests plays 12).
    protected void StartNewGuest(bool claimLoginReward = true)
    {
        foreach (int tutorial in new[] { 1, 5, 9, 10, 11 })
        {
            TutorialProgressRecorder.UpdateProgress(tutorial, true);
        }
        StartGame();
        Tap("UISceneLogin._btnGuest");
        Tap("MessageBox._btnOption1");
        WaitForMainMenu();
        if (claimLoginReward)
        {
            ClaimTheDaysLoginReward();
        }
    }

    // The login reward that opens over a new player's main menu: a player claims it to reach the menu under it.
    protected void ClaimTheDaysLoginReward()
    {
        Tap("UIDialogLoginReward.btnGetReward");
        Tap("UIDialogLoginReward.btnOk");
    }

    // The program started on another device (null: the first) that shares this data folder's server, to its login screen.
    protected void StartOnDevice(string deviceId)
    {
        Environment.SetEnvironmentVariable("DOBBLE_DEVICE", deviceId);
        Engine.Reset(dataFolder);
        ForgetSession();
        StartGame();
    }

    // The program started again on the same device (same data folder): a returning player logs in by itself.
    protected void Restart()
    {
        Engine.Reset(dataFolder);
        ForgetSession();
        StartGame();
        WaitForMainMenu();
    }
}
