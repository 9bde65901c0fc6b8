/*
 * Base for component services that register themselves under TApi in Awake and remove that entry
 * in OnDestroy. The static Service getter returns the registered instance if there is one.
 * Otherwise it returns an existing TImpl found in the scene, or it creates a GameObject named
 * after TImpl with that component added.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.ServiceLocator.Service
{
    using PrinoNo.CoreLib.Patterns.ServiceLocator.Locator;

    public abstract class BaseMonoService<TApi, TImpl> : MonoBehaviour, IService 
        where TApi : IService 
        where TImpl : MonoBehaviour, TApi
    {
        public static TApi Service => GetService();

        protected virtual void Awake()
        {
            ServiceLocator.Register<TApi>(this);
        }

        protected virtual void OnDestroy()
        {
            ServiceLocator.Unregister<TApi>();
        }

        private static TApi GetService()
        {
            if (ServiceLocator.HasService<TApi>())
                return ServiceLocator.Get<TApi>();
            
            var impl = FindObjectOfType<TImpl>();

            return impl != null ? 
                   impl : 
                   new GameObject(typeof(TImpl).Name).AddComponent<TImpl>();
        }
    }
}
