/*
 * Reuses instances of one prefab component. CreateOrActivate takes the most recently deactivated
 * instance, or instantiates a new one under the container, and Deactivate hides an instance and
 * parks it for reuse. Init has to run first so that the prefab and container are set, and IsInit
 * lets callers check this.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.Pool
{
    public class Pool<T> where T : Component
    {
        private readonly List<T> _active = new List<T>();
        private readonly List<T> _inactive = new List<T>();

        private T _prefab;
        private Transform _container;
        
        public int NumActive => _active.Count;
        
        public int NumInactive => _inactive.Count;

        public bool IsInit { get; private set; }
        
        public void Init(T prefab, Transform container)
        {
            _prefab = prefab;
            _container = container;

            IsInit = true;
        }

        /// <summary>
        /// RemoveAndGetLast takes from the end of the list, so reuse is last-in, first-out.
        /// </summary>
        public T CreateOrActivate()
        {
            var instance = _inactive.Count > 0 ? 
                           CollectionsUtil.RemoveAndGetLast(_inactive) : 
                           MonoBehaviour.Instantiate(_prefab, _container);
            
            instance.gameObject.SetActive(true);
            _active.Add(instance);

            return instance;
        }

        public void Deactivate(T t)
        {
            t.gameObject.SetActive(false);
            _active.Remove(t);
            _inactive.Add(t);
        }
    }
}
