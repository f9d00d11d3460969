// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders the host registers per build index.
// Loading reaches progress 0.9 on the next frame; activation (once allowed) destroys the active scene's
// roots except DontDestroyOnLoad ones, then runs the builder with the new scene active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        public int buildIndex { get; internal set; }

        /// <summary>The live root GameObjects of this scene.</summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return EngineLoop.objects.Where(g => !g.destroyed && g.transform.parentT is null && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1, AssetHandle = -2;
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly Dictionary<int, int> indexOfHandle = new Dictionary<int, int>();
        static readonly List<KeyValuePair<int, AsyncOperation>> loading = new List<KeyValuePair<int, AsyncOperation>>();
        static Scene active = new Scene { handle = 1, buildIndex = -1 };

        /// <summary>Host: the builder creates the scene's objects when the scene at buildIndex activates.</summary>
        public static void RegisterScene(int buildIndex, Action builder) => builders[buildIndex] = builder;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            loading.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
            return op;
        }

        /// <summary>Loads on the next frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        internal static Scene ForHandle(int h) =>
            new Scene { handle = h, buildIndex = indexOfHandle.TryGetValue(h, out var i) ? i : -1 };

        // Called once per frame by EngineLoop.Step: loads in order; the head activates once allowed.
        internal static void Process()
        {
            foreach (var l in loading)
                l.Value.progress = 0.9f;
            while (loading.Count > 0 && loading[0].Value.allowSceneActivation)
            {
                var l = loading[0];
                loading.RemoveAt(0);
                foreach (var g in active.GetRootGameObjects())
                    Lifecycle.DestroyNow(g);
                active = new Scene { handle = active.handle + 1, buildIndex = l.Key };
                indexOfHandle[active.handle] = l.Key;
                EngineLoop.Safe(builders[l.Key]);
                l.Value.Complete();
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            loading.Clear();
            indexOfHandle.Clear();
            active = new Scene { handle = 1, buildIndex = -1 };
        }
    }
}
