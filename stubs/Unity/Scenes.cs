// Stand-in of Unity's SceneManager: scenes come from the registry that the host fills (StandIn.Engine);
// loads and unloads happen at the start of the next frame.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { UnloadAllEmbeddedSceneObjects = 1 }

    public class Scene
    {
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded { get; internal set; } = true;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.activeScene;
        public static int sceneCount => Engine.loaded.Count;
        public static Scene GetSceneAt(int index) => Engine.loaded[index];
        /// <summary>
        /// A missing name gives null here; in Unity Scene is a struct, and an unknown name gives
        /// one whose IsValid() is false.
        /// </summary>
        public static Scene GetSceneByName(string name) => Engine.loaded.Find(s => s.name == name);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.NameOf(sceneBuildIndex));
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(Engine.NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !Engine.Exists(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Queue(() => { Engine.LoadNow(sceneName, mode); op.Complete(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            Scene scene = GetSceneByName(sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Queue(() =>
            {
                if (!scene.isLoaded) return;
                if (Engine.loaded.Count == 1) { Debug.LogError("Unloading the last loaded scene " + sceneName + " is not supported"); return; }
                Engine.UnloadNow(scene);
                op.Complete();
            });
            return op;
        }
    }
}
