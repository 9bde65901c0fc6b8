/*
 * Maps a service type to one registered instance in a static dictionary. Entries are keyed by the
 * type argument T, not by the service's runtime type. Registering again under the same T replaces
 * the earlier entry, and unregistering a missing T does nothing.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Patterns.ServiceLocator.Service;

namespace PrinoNo.CoreLib.Patterns.ServiceLocator.Locator
{
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, IService> ServicesByType = new Dictionary<Type, IService>();

        public static void Register<T>(IService service) where T : IService
        {
            var type = typeof(T);
            
            ServicesByType[type] = service;
        }

        public static void Unregister<T>() where T : IService
        {
            var type = typeof(T);
            
            ServicesByType.Remove(type);
        }

        /// <summary>
        /// Throws KeyNotFoundException when nothing is registered under T, so HasService can be
        /// checked first.
        /// </summary>
        public static T Get<T>() where T : IService
        {
            var type = typeof(T);
            
            return (T)ServicesByType[type];
        }

        public static bool HasService<T>() where T : IService
        {
            var type = typeof(T);
            
            return ServicesByType.ContainsKey(type);
        }
    }
}
