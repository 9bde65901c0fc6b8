/*
 * Static cache of local settings records kept in PlayerPrefs. A record is looked up by a string
 * key derived from a data id. The first request creates an instance, fills it from the base64
 * string stored under that key and caches it; later requests return the cached object. Save
 * serializes a record back to base64 under its Key and flushes PlayerPrefs. SaveAndDispatch first
 * announces the record on the event bus, then saves it.
 */
#region

using System;
using System.Collections.Generic;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Local;
using PrinoNo.CoreLib.Patterns.EventBus;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using UnityEngine;

#endregion

namespace SelviVio.Core.Model.Local
{
    public static class LocalModel
    {
        private static readonly EventBus<LocalSerializedData> EventBus = new EventBus<LocalSerializedData>();
        private static readonly Dictionary<string, LocalSerializedData> DataByKey = new Dictionary<string, LocalSerializedData>();
        private static readonly LocalKeysData LocalKeys = new LocalKeysData();
        private static readonly Dictionary<Type, int> DataIdByType = new Dictionary<Type, int>
        {
            { typeof(GameSettingsData), LocalDataKinds.GameSettings },
            { typeof(SpecialValuesData), LocalDataKinds.SpecialValues },
        };

        public static IEventBusHandling<LocalSerializedData> DataEvents => EventBus;

        public static TData GetOrInit<TData>(int dataId)
            where TData : LocalSerializedData, new()
        {
            return GetOrInit<TData>(LocalKeys.GetKey(dataId));
        }

        /// <summary>
        /// Under the id that each kind of local data is kept with.
        /// </summary>
        public static TData GetOrInit<TData>()
            where TData : LocalSerializedData, new()
        {
            // Only GameSettingsData and SpecialValuesData are mapped; any other type makes the
            // dictionary indexer throw KeyNotFoundException.
            return GetOrInit<TData>(DataIdByType[typeof(TData)]);
        }

        public static void Save(LocalSerializedData data)
        {
            SaveToPlayerPreferences(data);
        }

        public static void SaveAndDispatch(LocalSerializedData data)
        {
            EventBus.Dispatching.Dispatch(data);
            Save(data);
        }

        #region Private

        private static TData GetOrInit<TData>(string key)
            where TData : LocalSerializedData, new()
        {
            var data = CollectionsUtil.GetOrNull(key, DataByKey);
            if (data is null)
            {
                // Key is set before loading so that a later Save writes back to the same
                // PlayerPrefs entry.
                data = new TData
                {
                    Key = key,
                };
                GetFromPlayerPreferences(data, key);
                DataByKey[key] = data;
            }

            // The cache is keyed by string only, so asking for a different type under a key that
            // is already cached returns null from this cast.
            return data as TData;
        }

        private static void GetFromPlayerPreferences(LocalSerializedData data, string key)
        {
            // An absent key yields the empty default, and the new instance then keeps its property
            // defaults.
            var bytesString = PlayerPrefs.GetString(key, string.Empty);
            if (bytesString.Length > 0)
            {
                data.DeserializeBytes(Convert.FromBase64String(bytesString));
            }
        }

        private static void SaveToPlayerPreferences(LocalSerializedData data)
        {
            var bytesString = Convert.ToBase64String(data.SerializeBytes());
            PlayerPrefs.SetString(data.Key, bytesString);
            // PlayerPrefs.Save writes to storage on every call instead of waiting for the
            // application to quit.
            PlayerPrefs.Save();
        }

        #endregion
    }
}
