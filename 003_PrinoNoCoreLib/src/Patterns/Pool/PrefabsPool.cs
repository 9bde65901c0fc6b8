/*
 * Pools GameObjects per prefab in one static dictionary that maps each prefab to a stack of
 * inactive instances. Deactivate must receive the prefab the instance came from, because that
 * prefab alone decides which stack it returns to. Instances are created without a parent.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using Object = UnityEngine.Object;

namespace PrinoNo.CoreLib.Patterns.Pool
{
    public static class PrefabsPool
    {
        private static readonly PoolsDictionary Dictionary = new PoolsDictionary();
        
        public static GameObject CreateOrActivate(GameObject prefab)
        {
            var pool = CollectionsUtil.GetOrAddNew(prefab, Dictionary);
            
            GameObject gObj = null;
            // Entries that compare equal to null, such as instances destroyed while parked, are
            // popped and skipped.
            while (gObj == null && pool.Count > 0)
                gObj = pool.Pop();
            if (gObj == null)
                gObj = Object.Instantiate(prefab);
            
            gObj.SetActive(true);
            
            return gObj;
        }

        public static void Deactivate(GameObject instance, GameObject prefab)
        {
            var pool = CollectionsUtil.GetOrAddNew(prefab, Dictionary);

            instance.SetActive(false);
            pool.Push(instance);
        }
        
        private class PoolsDictionary : Dictionary<GameObject, Stack<GameObject>>
        {
        }
    }
}
