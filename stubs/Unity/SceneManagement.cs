// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes by build index, built by the host's Engine.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public int buildIndex => handle - 1;
        public string name => Engine.SceneName(buildIndex);
        public bool isLoaded => IsValid() && Engine.activeScene.handle == handle;
        public bool IsValid() => handle > 0;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Engine.activeScene;
        /// <summary>Finds loaded scenes only; otherwise an invalid scene (buildIndex -1).</summary>
        public static Scene GetSceneByName(string name) => Engine.activeScene.IsValid() && Engine.activeScene.name == name ? Engine.activeScene : default;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(Engine.SceneIndex(sceneName));

        internal static void RaiseLoaded(Scene scene)
        {
            try { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
            catch (System.Exception ex) { Engine.Log(ex); }
        }

        internal static void ClearEvents() => sceneLoaded = null;
    }

    public static class SceneUtility
    {
        /// <summary>The build index of a registered scene, by its name or a path ending in it ("Assets/Scenes/City.unity"); -1 if none.</summary>
        public static int GetBuildIndexByScenePath(string scenePath) => Engine.SceneIndex(System.IO.Path.GetFileNameWithoutExtension(scenePath));
    }
}
