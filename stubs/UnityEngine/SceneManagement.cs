// Stand-in for the Unity engine's scene manager: a scene load makes that scene active and raises
// sceneLoaded; the host (example, tests) calls LoadScene where the engine would load a scene.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene s_activeScene;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return s_activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            s_activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(s_activeScene, LoadSceneMode.Single);
        }
    }
}
