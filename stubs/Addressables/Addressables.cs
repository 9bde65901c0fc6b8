// Stand-in for Unity Addressables: keys map to assets and scenes that the host (the player or a
// test) registers in memory. Every operation finishes on the next frame, as a real load does:
// an asset load hands out the registered asset, a scene load creates a new scene and builds its
// root objects into it, an instantiation clones a registered prefab. An unknown key fails the
// operation (logged as an error), as does every load while the host is offline. Each successful
// load holds its key until it is released.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.Exceptions;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type)
            : base($"No Addressables location for Key={key ?? "null"}, Type={type}")
        {
            Key = key;
            Type = type;
        }

        public object Key { get; }
        public Type Type { get; }
    }

    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union,
            Intersection,
        }

        private static readonly Dictionary<object, object> Assets = new Dictionary<object, object>();
        private static readonly Dictionary<object, (string name, Action build)> Scenes = new Dictionary<object, (string, Action)>();
        private static readonly Dictionary<object, int> HoldCounts = new Dictionary<object, int>();
        private static readonly Dictionary<GameObject, Operation> Instances = new Dictionary<GameObject, Operation>(ReferenceEqualityComparer.Instance);
        private static readonly List<Operation> LoadedScenes = new List<Operation>();

        /// <summary>The host's part: makes an asset loadable under a key (an address or an AssetReference's GUID).</summary>
        public static void RegisterAsset(object key, object asset) => Assets[key] = asset;

        /// <summary>The host's part: makes a scene loadable under a key; build creates the scene's root objects.</summary>
        public static void RegisterScene(object key, Action build, string sceneName = null) => Scenes[key] = (sceneName ?? key.ToString(), build);

        /// <summary>The host's part: whether some load or instantiation of the key has succeeded and is not yet released.</summary>
        public static bool IsLoaded(object key) => key != null && HoldCounts.ContainsKey(KeyOf(key));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var k = KeyOf(key);
            return new AsyncOperationHandle<TObject>(Start($"Load {k} ({typeof(TObject).Name})", op =>
            {
                if (k == null || !Assets.TryGetValue(k, out var asset) || asset is not TObject)
                    throw new InvalidKeyException(k, typeof(TObject));
                Hold(k, op);
                return asset;
            }));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var k = KeyOf(key);
            return new AsyncOperationHandle<GameObject>(Start($"Instantiate {k}", op =>
            {
                if (k == null || !Assets.TryGetValue(k, out var asset) || asset is not GameObject prefab)
                    throw new InvalidKeyException(k, typeof(GameObject));
                if (!Hold(k, op)) return null;
                var instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                Instances[instance] = op;
                var releaseKey = op.OnRelease;
                op.OnRelease = () =>
                {
                    Instances.Remove(instance);
                    Object.Destroy(instance);
                    releaseKey();
                };
                return instance;
            }));
        }

        /// <summary>Destroys an instance that InstantiateAsync made and releases its handle; false for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !Instances.TryGetValue(instance, out var op)) return false;
            op.Release();
            return true;
        }

        /// <summary>Single unloads the scenes that earlier Addressables loads made; Additive keeps them.</summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single,
                                                                         bool activateOnLoad = true, int priority = 100)
        {
            var k = KeyOf(key);
            return new AsyncOperationHandle<SceneInstance>(Start($"Scene {k}", op =>
            {
                if (k == null || !Scenes.TryGetValue(k, out var entry))
                    throw new InvalidKeyException(k, typeof(SceneInstance));
                if (op.Released) return default(SceneInstance);
                if (loadMode == LoadSceneMode.Single)
                    foreach (var earlier in LoadedScenes.ToList())
                        earlier.Release();

                var scene = BuildScene(entry.name, entry.build, loadMode);
                LoadedScenes.Add(op);
                op.OnRelease = () =>
                {
                    LoadedScenes.Remove(op);
                    if (scene.isLoaded) SceneManager.UnloadSceneAsync(scene);
                };
                SceneManager.RaiseSceneLoaded(scene, loadMode);
                return new SceneInstance(scene);
            }));
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true) =>
            Unload(handle.Op, autoReleaseHandle);

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle handle, bool autoReleaseHandle = true) =>
            Unload(handle.Op, autoReleaseHandle);

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true) =>
            Unload(LoadedScenes.FirstOrDefault(op => op.Result is SceneInstance s && s.Scene == scene.Scene), autoReleaseHandle);

        /// <summary>Succeeds when every key is registered (nothing is downloaded: all content is in memory).</summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            var list = keys?.Cast<object>().Select(KeyOf).ToList() ?? new List<object>();
            return new AsyncOperationHandle(Start("Download dependencies", op =>
            {
                var missing = list.Where(k => k == null || (!Assets.ContainsKey(k) && !Scenes.ContainsKey(k))).ToList();
                if (missing.Count > 0)
                    throw new OperationException($"Failed to download dependencies: no location for {string.Join(", ", missing.Select(k => k ?? "null"))}",
                                                 new InvalidKeyException(missing[0], typeof(object)));
                return null;
            }, autoReleaseHandle));
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false) =>
            DownloadDependenciesAsync(new[] { key }, MergeMode.Union, autoReleaseHandle);

        public static void Release(AsyncOperationHandle handle) => ReleaseOperation(handle.Op, handle.IsValid());

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => ReleaseOperation(handle.Op, handle.IsValid());

        private static void ReleaseOperation(Operation op, bool valid)
        {
            if (!valid)
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle.");
                return;
            }
            op.Release();
        }

        private static object KeyOf(object key) => key is AssetReference reference ? reference.RuntimeKey : key;

        private static Operation Start(string name, Func<Operation, object> work, bool autoRelease = false)
        {
            var op = new Operation(name) { AutoRelease = autoRelease };
            Host.MainThreadContext.Instance.Post(_ => Finish(op, work), null);
            return op;
        }

        private static void Finish(Operation op, Func<Operation, object> work)
        {
            object result;
            try
            {
                if (Host.Offline && !op.DebugName.StartsWith("Unload"))
                    throw new OperationException("Unable to download: the network is unreachable");
                result = work(op);
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name} : {op.DebugName}: {e.Message}");
                op.Complete(null, e);
                return;
            }
            op.Complete(result, null);
        }

        /// <summary>Counts a successful load of the key until the operation is released; false when it was already released.</summary>
        private static bool Hold(object key, Operation op)
        {
            if (op.Released) return false;
            HoldCounts[key] = HoldCounts.TryGetValue(key, out var count) ? count + 1 : 1;
            op.OnRelease = () =>
            {
                if (--HoldCounts[key] == 0) HoldCounts.Remove(key);
            };
            return true;
        }

        /// <summary>Builds the scene's root objects while it is the active scene, so that new objects land in it.</summary>
        private static Scene BuildScene(string name, Action build, LoadSceneMode loadMode)
        {
            var scene = SceneManager.CreateScene(name);
            var previous = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            try
            {
                Host.Build(build);
            }
            catch
            {
                SceneManager.SetActiveScene(previous);
                SceneManager.UnloadSceneAsync(scene);
                throw;
            }
            // As in Unity, a Single load leaves the new scene active; an Additive one keeps the active scene.
            if (loadMode == LoadSceneMode.Additive && previous.isLoaded) SceneManager.SetActiveScene(previous);
            return scene;
        }

        private static AsyncOperationHandle<SceneInstance> Unload(Operation loadOp, bool autoReleaseHandle)
        {
            return new AsyncOperationHandle<SceneInstance>(Start("Unload scene", _ =>
            {
                if (loadOp == null || loadOp.Released || loadOp.Status != AsyncOperationStatus.Succeeded)
                    throw new OperationException("Cannot unload a scene that Addressables has not loaded");
                var instance = (SceneInstance)loadOp.Result;
                loadOp.Release();
                return instance;
            }, autoReleaseHandle));
        }
    }
}
