// Stand-in for Unity's engine: the host-facing frame loop, scene registry and reset (not a Unity API).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float timeStep = 0.05f;
        public static string dataPath = DefaultDataPath();
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static event Action onFrame;
        public static event Action onReset;

        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static string s_activeScene = "";
        static string s_pendingScene;
        static AsyncOperation s_pendingOp;

        public static string activeScene { get { return s_activeScene; } }

        // The device's clock (milliseconds since 1970, UTC), which the stand-ins stamp with: it runs with the frames' time
        // from the later of the machine's clock and where the data folder's last run left it, so it never goes back.
        public static long now { get { return s_clockStart + (long)(Time.unscaledTime * 1000); } }
        static long s_clockStart;
        static string ClockPath { get { return Path.Combine(dataPath, "Clock.txt"); } }

        static Engine()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => SaveClock();
        }

        static void SaveClock()
        {
            if (s_clockStart > 0 && Directory.Exists(dataPath)) File.WriteAllText(ClockPath, now.ToString());
        }
        internal static bool isLoading { get { return s_pendingScene != null; } }

        static string DefaultDataPath()
        {
            string env = Environment.GetEnvironmentVariable("DOBBLE_DATA");
            return string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dobble") : env;
        }

        public static void RegisterScene(string name, Action build) { s_builders[name] = build; }

        public static void Reset(string dataFolder = null)
        {
            SaveClock();
            Runtime.Clear();
            Scheduler.Clear();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            Resources.Reset();
            s_activeScene = "";
            s_pendingScene = null;
            s_pendingOp = null;
            dataPath = dataFolder ?? DefaultDataPath();
            s_clockStart = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), File.Exists(ClockPath) ? long.Parse(File.ReadAllText(ClockPath)) : 0);
            PlayerPrefs.Load();
            if (onReset != null) onReset();
        }

        public static void Frame()
        {
            Time.Advance(timeStep);
            Input.BeginFrame();
            for (int round = 0; round < 8; round++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Runtime.s_behaviours.ToArray())
                {
                    if (b.m_started || !b.m_awoken || b.m_destroyed || !b.isActiveAndEnabled || b.m_gameObject.isAsset) continue;
                    b.m_started = true;
                    any = true;
                    System.Collections.IEnumerator routine = Runtime.Call(b, "Start") as System.Collections.IEnumerator;
                    if (routine != null && !b.m_destroyed) b.StartCoroutine(routine);
                }
                if (!any) break;
            }
            RunPhase("FixedUpdate");
            RunPhase("Update");
            Scheduler.Resume(false);
            Scheduler.RunInvokes();
            RunPhase("LateUpdate");
            if (onFrame != null) onFrame();
            // as in Unity, the objects destroyed in the frame are gone before WaitForEndOfFrame code resumes
            Runtime.ProcessDestroys();
            Scheduler.Resume(true);
            Runtime.ProcessDestroys();
            if (s_pendingScene != null) LoadPending();
            Input.EndFrame();
        }

        static void RunPhase(string message)
        {
            foreach (MonoBehaviour b in Runtime.s_behaviours.ToArray())
                if (b.m_started && !b.m_destroyed && b.isActiveAndEnabled && !b.m_gameObject.isAsset) Runtime.Call(b, message);
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - timeStep * 0.5f;
            while (Time.unscaledTime < end) Frame();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        // One GUI event: the active behaviours' OnGUI, with a click on the button or toggle showing that text.
        public static void ClickGUI(string text)
        {
            GUI.s_click = text;
            foreach (MonoBehaviour b in Runtime.s_behaviours.ToArray())
                if (!b.m_destroyed && b.isActiveAndEnabled && !b.m_gameObject.isAsset) Runtime.Call(b, "OnGUI");
            GUI.s_click = null;
        }

        // Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to the active behaviours, as a phone's home button would.
        public static void SetPaused(bool paused)
        {
            Runtime.Broadcast("OnApplicationFocus", !paused);
            Runtime.Broadcast("OnApplicationPause", paused);
        }

        internal static AsyncOperation RequestScene(string name)
        {
            if (!s_builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            s_pendingScene = name;
            s_pendingOp = new AsyncOperation();
            return s_pendingOp;
        }

        static void LoadPending()
        {
            string name = s_pendingScene;
            AsyncOperation op = s_pendingOp;
            s_pendingScene = null;
            s_pendingOp = null;
            foreach (GameObject g in Runtime.SceneObjects())
                if (g.m_transform.m_parent == null && !g.m_dontDestroy) Runtime.DestroyNow(g);
            s_activeScene = name;
            Time.OnSceneLoaded();
            try { s_builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            op.Finish();
        }
    }
}
