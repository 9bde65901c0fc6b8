/*
 * Caches one configuration object per type and fills that cache lazily. The first GetConfig for a
 * type takes the config from a ConfigHolder of that type in the scene, or creates a default
 * instance. Later calls return the cached object until it is reset.
 */
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;
using PrinoNo.AssFramework.Core.Modules;
using System;
using System.Collections.Generic;

namespace PrinoNo.AssFramework.App.Modules.Config
{
    public class ConfigModule : BaseModule<ConfigModule>
    {
        private static readonly Dictionary<Type, object> ConfigByType = new Dictionary<Type, object>();


        public static void UpdateConfig<T>(T config)
            where T : new()
        {
            ConfigByType[typeof(T)] = config;
        }
        
        public static void ResetContainer<T>()
            where T : new()
        {
            // After removal, the next GetConfig searches the scene again.
            ConfigByType.Remove(typeof(T));
        }
        
        public static T GetConfig<T>()
            where T : new()
        {
            Type type = typeof(T);
            if (ConfigByType.ContainsKey(type) == false)
            {
                // The search only happens on a cache miss, so its cost is paid once per type until
                // it is reset.
                ConfigHolder<T> configHolder = UnityEngine.Object.FindObjectOfType<ConfigHolder<T>>();
                T config = configHolder != null ? configHolder.GetConfig() : new T();
                UpdateConfig(config);
            }

            return (T) ConfigByType[type];
        }
    }
}
