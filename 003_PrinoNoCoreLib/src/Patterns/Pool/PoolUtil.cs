/*
 * Extension helpers for Pool: initialization that happens only once, and handing a whole list of
 * items back to a pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.Pool
{
    public static class PoolUtil
    {
        public static void InitIfNotYet<T>(this Pool<T> pool, T prefab, Transform container) where T : Component
        {
            if (!pool.IsInit) pool.Init(prefab, container);
        }

        /// <summary>
        /// Every item goes back to itemsPool before the caller's list is emptied.
        /// </summary>
        public static void DeactivateAndClear<T>(this List<T> items, Pool<T> itemsPool) where T : Component
        {
            items.ForEach(itemsPool.Deactivate);
            items.Clear();
        }
    }
}
