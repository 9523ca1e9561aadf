// Stand-in for the Unity engine: SceneManager (loads through the frame loop at the next frame), Scene,
// AsyncOperation and LayerMask.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        private bool _done;

        public bool isDone
        {
            get { return _done || (scene != null && !EngineLoop.IsLoadPending(scene)); }
            internal set { _done = value; }
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask m) { return m.value; }

        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        /// <summary>The project's layers: a name not yet known gets the next free user layer (8 and up).</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity gives -1 for a layer name that is not defined. Here an unknown name is added
            // to the list and gets its index, and -1 comes back only once 32 names exist.
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        public GameObject[] GetRootGameObjects() { return EngineLoop.SceneRoots().ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene, buildIndex = EngineLoop.activeSceneIndex }; }

        public static void LoadScene(string sceneName) { EngineLoop.QueueLoad(sceneName); }

        public static void LoadScene(int sceneBuildIndex) { EngineLoop.QueueLoad(EngineLoop.SceneName(sceneBuildIndex)); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            EngineLoop.QueueLoad(sceneName);
            return new AsyncOperation { scene = sceneName };
        }
    }
}
