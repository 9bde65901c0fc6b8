/*
 * Keeps a registry of activity entities that offer a settings prefab, keyed by activity id.
 * Settings values and change subscriptions are forwarded to ActivitiesModel under the
 * DataIds.ActivitySettings slot, so the values come from server data and not from the registered
 * entity.
 */
using System.Collections.Generic;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Core.Model.Activities;
using UnityEngine;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Model {
    public static class ActivitiesSettingsModel {
        
        //
        // FIELDS
        //
        
        private static readonly Dictionary<int, IActivityEntityWithSettings> EntityByActivityId = new Dictionary<int, IActivityEntityWithSettings>();
        
        //
        // PUBLIC STATIC METHODS
        //
        
        public static void RegisterEntity(IActivityEntityWithSettings entity) {
            // The indexer assignment means registering a second entity with the same ActivityId
            // replaces the first instead of throwing.
            EntityByActivityId[entity.ActivityId] = entity;
        }
        
        public static void UnregisterEntity(int activityId) {
            EntityByActivityId.Remove(activityId);
        }
        
        public static bool CanHaveSettings(int activityId) {
            return EntityByActivityId.ContainsKey(activityId);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for an unregistered id, so callers check CanHaveSettings
        /// first.
        /// </summary>
        public static GameObject GetSettingsPrefab(int activityId) {
            return EntityByActivityId[activityId].PrefabSettings;
        }
        
        public static bool HasReceivedSettings(int activityId) {
            return ActivitiesModel.HasServerData(activityId, DataIds.ActivitySettings);
        }

        /// <summary>
        /// Reads the settings record held for this activity in ActivitiesModel server data.
        /// HasReceivedSettings tells whether the server has sent it yet.
        /// </summary>
        public static T GetSettings<T>(int activityId) where T : BaseSettingsData, new() {
            return ActivitiesModel.GetOrInitServer<T>(activityId, DataIds.ActivitySettings);
        }

        /// <summary>
        /// Handlers are keyed only by T in ActivitiesModel.DataEvents, so they are not filtered by
        /// activity id here.
        /// </summary>
        public static void AddHandler<T>(System.Action<T> handler) where T : BaseSettingsData, new() {
            ActivitiesModel.DataEvents.AddHandler(handler);
        }

        public static void RemoveHandler<T>(System.Action<T> handler) where T : BaseSettingsData, new() {
            ActivitiesModel.DataEvents.RemoveHandler(handler);
        }
    }
}
