// Stand-in for Unity's scenes: a scene is a name and the root objects that belong to it; new
// objects go into the active scene; unloading a scene destroys its objects. The first scene is
// the one the player starts in; Addressables' stand-in creates the later ones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int Handle;

        public int handle => Handle;

        public string name => SceneManager.Names.TryGetValue(Handle, out var n) ? n : null;

        /// <summary>
        /// Gives the bare name, while Unity's path is the scene asset's project path ending in
        /// .unity.
        /// </summary>
        public string path => name;

        public bool isLoaded => SceneManager.Loaded.Contains(Handle);

        public bool IsValid() => SceneManager.Names.ContainsKey(Handle);

        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return GameObject.SceneObjects.Where(g => !g.IsDestroyed && g.transform.parent == null && g.OwnScene == self).ToArray();
        }

        public bool Equals(Scene other) => Handle == other.Handle;

        public override bool Equals(object obj) => obj is Scene other && Equals(other);

        public override int GetHashCode() => Handle;

        public static bool operator ==(Scene a, Scene b) => a.Handle == b.Handle;

        public static bool operator !=(Scene a, Scene b) => a.Handle != b.Handle;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        internal static readonly HashSet<int> Loaded = new HashSet<int>();
        private static int _nextHandle;
        private static Scene _active = CreateScene("Main");
        internal static readonly Scene DontDestroyOnLoadScene = CreateScene("DontDestroyOnLoad");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => _active;

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = _active;
            _active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene CreateScene(string sceneName)
        {
            var scene = new Scene { Handle = ++_nextHandle };
            Names[scene.Handle] = sceneName;
            Loaded.Add(scene.Handle);
            return scene;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in Names)
                if (pair.Value == name && Loaded.Contains(pair.Key))
                    return new Scene { Handle = pair.Key };
            return default;
        }

        /// <summary>The host's part: tells the scripts that a scene has finished loading.</summary>
        public static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Destroys the roots and completes before returning, and sceneUnloaded fires inside
            // this call. In Unity the unload runs over later frames and the event comes when it
            // ends.
            foreach (var root in scene.GetRootGameObjects()) root.DestroyNow();
            Loaded.Remove(scene.Handle);
            if (_active == scene) _active = new Scene { Handle = Loaded.Min() };
            sceneUnloaded?.Invoke(scene);
            return new SceneOperation();
        }

        private sealed class SceneOperation : AsyncOperation
        {
            public SceneOperation() => Complete();
        }
    }
}
