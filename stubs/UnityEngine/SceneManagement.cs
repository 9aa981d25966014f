// Stand-in for Unity's engine: UnityEngine.SceneManagement (scenes built by host-registered builders, see Engine).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name == Engine.activeScene; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
