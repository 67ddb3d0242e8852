// Stand-in for UnityEngine.SceneManagement (Unity engine), written from this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public partial struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneManager.SceneInfo Info
        {
            get
            {
                int h = m_Handle;
                return SceneManager.scenes.FirstOrDefault(s => s.handle == h);
            }
        }
        public string name => Info?.name;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info != null;

        /// <summary>The scene's live root objects (objects kept with DontDestroyOnLoad are in no loaded scene).</summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return GameObject.live.Where(go => go.sceneHandle == h && go.transform.parent == null && !go.isAsset && !go.destroyed && !go.dontDestroyOnLoad).ToArray();
        }
    }

    /// <summary>The start scene (handle 1, build index 0) plus the .unity assets of loaded bundles.</summary>
    public static partial class SceneManager
    {
        internal sealed class SceneInfo
        {
            internal int handle, buildIndex;
            internal string name, path;
        }

        internal static readonly List<SceneInfo> scenes = new List<SceneInfo>();
        static int nextHandle;

        static SceneManager()
        {
            Restart();
            EngineLoop.Resetting += Restart;
        }

        static void Restart()
        {
            scenes.Clear();
            scenes.Add(new SceneInfo { handle = 1, buildIndex = 0, name = "Main", path = "Assets/Scenes/Main.unity" });
            nextHandle = 2;
        }

        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetActiveScene() => new Scene(GameObject.activeSceneHandle);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

        /// <summary>Loads the scene at once; the operation completes on the next frame. Null when no loaded bundle has the scene.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Load(sceneName, mode))
                return null;
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Destroys the scene's root objects; null when it is not loaded or is the last one.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var info = scenes.FirstOrDefault(s => s.name == sceneName || s.path == sceneName);
            if (info == null || scenes.Count == 1)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            foreach (var go in new Scene(info.handle).GetRootGameObjects())
                Object.Destroy(go);
            scenes.Remove(info);
            if (GameObject.activeSceneHandle == info.handle)
                GameObject.activeSceneHandle = scenes[0].handle;
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Builds the scene's roots from the first loaded bundle that has it; Single mode first drops every loaded scene.</summary>
        static bool Load(string sceneName, LoadSceneMode mode)
        {
            AssetBundle bundle;
            string path = null;
            lock (AssetBundle.loaded)
                bundle = AssetBundle.loaded.FirstOrDefault(b => (path = b.FindScene(sceneName)) != null);
            if (bundle == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            var templates = PrefabLoader.LoadRoots(Encoding.UTF8.GetString(bundle.source.Read(path)), bundle.source, path);
            var info = new SceneInfo { handle = nextHandle++, buildIndex = -1, name = Path.GetFileNameWithoutExtension(path), path = path };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in scenes)
                    foreach (var go in new Scene(s.handle).GetRootGameObjects())
                        Object.Destroy(go);
                scenes.Clear();
            }
            scenes.Add(info);
            int active = GameObject.activeSceneHandle;
            GameObject.activeSceneHandle = info.handle;
            foreach (var t in templates)
            {
                Object.Instantiate(t).name = t.name;
                Object.DestroyImmediate(t);
            }
            if (mode == LoadSceneMode.Additive)
                GameObject.activeSceneHandle = active;
            return true;
        }
    }
}
