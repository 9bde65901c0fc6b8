/*
 * For each asset type and key, keeps a stack of Addressables load handles. This lets a key be
 * loaded several times and released once per load. LoadAssets pushes a new handle for every key
 * and awaits them all. GetAsset reads the result of the newest handle, and ReleaseAssets pops and
 * releases one handle per key. Task lists are pooled per type so their allocations are reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace PrinoNo.AddressablesLib.Model
{
    public static class AddressablesModel
    {
        private static readonly Dictionary<Type, object> LoadingMapsByType
            = new Dictionary<Type, object>();

        public static T GetAsset<T>(object key) where T : class
        {
            var handlers = GetHandlers<T>(key);

            // Returns null when the key was never loaded or all its loads were released. The top
            // handle may not have finished yet.
            return handlers.Count > 0 ? handlers.Peek().Result : null;
        }

        public static async void LoadAssets<T>(ICollection keys, Action onComplete)
        {
            await LoadAssets<T>(keys);

            onComplete?.Invoke();
        }

        public static async Task LoadAssets<T>(ICollection keys)
        {
            // The list comes from a pool, and capacity applies only when a new list is created.
            var tasks = TaskPool<T>.Get(keys.Count);

            foreach (object key in keys)
            {
                var handlers = GetHandlers<T>(key);
                // Every call starts a new handle, even if the key is already loaded, so each load
                // must be matched by one release.
                var handler = Addressables.LoadAssetAsync<T>(key);
                handlers.Push(handler);
                tasks.Add(handler.Task);
            }

            // Awaiting in order still waits for all of them, because every load was already
            // started above.
            foreach (var task in tasks)
                await task;

            TaskPool<T>.Release(tasks);
        }

        public static void ReleaseAssets<T>(IList keys)
        {
            foreach (object key in keys)
            {
                var handlers = GetHandlers<T>(key);
                // A key with no handles is skipped, so extra releases do nothing.
                if (handlers.Count > 0)
                    Addressables.Release(handlers.Pop());
            }
        }

        private static Stack<AsyncOperationHandle<T>> GetHandlers<T>(object key)
        {
            var loadingMap = GetLoadingMap<T>();

            return CollectionsUtil.GetOrAddNew(key, loadingMap.HandlersByKey);
        }

        private static LoadingMap<T> GetLoadingMap<T>()
        {
            var type = typeof(T);

            // Maps are created lazily, one per T, and stored as object. The cast below holds
            // because only this method inserts entries.
            if (!LoadingMapsByType.ContainsKey(type))
                LoadingMapsByType[type] = new LoadingMap<T>();

            return (LoadingMap<T>)LoadingMapsByType[type];
        }

        private static class TaskPool<T>
        {
            private static readonly Stack<List<Task<T>>> Free
                = new Stack<List<Task<T>>>();

            public static List<Task<T>> Get(int capacity)
            {
                return Free.Count > 0 ? Free.Pop() : new List<Task<T>>(capacity);
            }

            public static void Release(List<Task<T>> tasks)
            {
                tasks.Clear();
                Free.Push(tasks);
            }
        }

        private class LoadingMap<T>
        {
            public readonly Dictionary<object, Stack<AsyncOperationHandle<T>>> HandlersByKey
                = new Dictionary<object, Stack<AsyncOperationHandle<T>>>();
        }
    }
}
