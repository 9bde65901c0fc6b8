/*
 * Extends BaseActivity for activities that need settings of type T before they run. The entity
 * registers with ActivitiesSettingsModel on Awake and asks the server for settings when a run is
 * prepared. It starts running only once settings for its activity id have been received: at once
 * if they are already there, otherwise when the settings handler fires. Sleeping drops a pending
 * handler, so settings that arrive later do not start a sleeping activity.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Entities.Activity
{
    public abstract class ActivityWithSettings<T> : BaseActivity, IActivityEntityWithSettings where T : BaseSettingsData, new()
    {
        [SerializeField] private GameObject _prefabSettings;
        private bool _settingsDataHandlerAdded;

        public GameObject PrefabSettings => _prefabSettings;

        /// <summary>
        /// Looked up on each access, so it reflects the latest settings received for this activity.
        /// </summary>
        protected T Settings => ActivitiesSettingsModel.GetSettings<T>(ActivityId);

        #region MonoBehaviour 

        protected virtual void Awake()
        {
            ActivitiesSettingsModel.RegisterEntity(this);
        }

        protected virtual void OnDestroy()
        {
            ActivitiesSettingsModel.UnregisterEntity(ActivityId);
        }

        #endregion

        #region BaseActivity

        protected override void Sleep()
        {
            base.Sleep();
            RemoveSettingsDataHandlerIfNeed();
        }

        protected override void PrepareActivityRunning()
        {
            base.PrepareActivityRunning();
            // The handler is subscribed before the check in RunIfSettingsReceived, so settings
            // arriving at any later point are still caught.
            PrepareIfSettingsNotReceived();
            RunIfSettingsReceived();
        }

        protected override void RequestActivityDataFromServer()
        {
            base.RequestActivityDataFromServer();
            CommunicationSystem.RequestActivityUntilSuccess<T>(ActivityId, DataIds.ActivitySettings, 5f);
        }

        #endregion

        #region Private

        private void RemoveSettingsDataHandlerIfNeed()
        {
            if (_settingsDataHandlerAdded)
            {
                // The handler is removed on sleep or once the settings have arrived and the run
                // starts.
                ActivitiesSettingsModel.RemoveHandler<T>(DataSettingsHandler);
                _settingsDataHandlerAdded = false;
            }
        }

        private void PrepareIfSettingsNotReceived()
        {
            // The flag keeps repeated preparations from adding the handler twice.
            if (!ActivitiesSettingsModel.HasReceivedSettings(ActivityId) && !_settingsDataHandlerAdded)
            {
                ActivitiesSettingsModel.AddHandler<T>(DataSettingsHandler);
                _settingsDataHandlerAdded = true;
            }
        }

        private void RunIfSettingsReceived()
        {
            if (ActivitiesSettingsModel.HasReceivedSettings(ActivityId))
            {
                RemoveSettingsDataHandlerIfNeed();
                StartActivityRunning();
            }
        }

        private void DataSettingsHandler(T data)
        {
            // All settings of type T pass through this handler, so only those for this activity id
            // can start the run.
            if (data.ActivityId == ActivityId)
            {
                RunIfSettingsReceived();
            }
        }

        #endregion

        /// <summary>
        /// Replaces the base list; ActivityWithScoreboard in turn replaces this one.
        /// </summary>
        protected override System.Collections.Generic.List<int> ActivityServerDataIds { get; } = new System.Collections.Generic.List<int>
        {
            0,
            1,
        };
    }
}
