/*
 * Admin panel listing every activity of one configured kind, with a row per activity to wake it,
 * put it to sleep or open its settings. Rows are rebuilt on each enable and refreshed when
 * ActivitiesStatesModel reports a state change. Wake and sleep edit the NonSleepingActivities list
 * of the shared ActivitiesData record and send the whole record back. At most one settings panel
 * is open at a time, instantiated from a per-activity prefab. The base subview's sending and sent
 * states bracket every upload.
 */
using System.Collections.Generic;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Systems.Communication;
using UnityEngine;

namespace SelviVio.Activities.Screens.Subviews.Activities
{
    public class ActivitiesAdminSubview : App.Screens.Game.Admin.Subviews.BaseAdminSubview
    {
        /// <summary>
        /// Same shared record id that CoreActivitiesModule reads, so both classes work on one
        /// ActivitiesData.
        /// </summary>
        private const int ActivitiesDataId = 5;
        
        [SerializeField] private ActivityKind _activityKind;
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private Transform _transformSettingsContainer;
        [SerializeField] private ActivityItem _itemPrefab;
        
        /// <summary>
        /// The single open settings panel, or null when none is open.
        /// </summary>
        private BaseSettingsItem _currentSettingsItem;
        /// <summary>
        /// Rows owned by this view. Each row stays subscribed to until RemoveItem detaches its
        /// handlers and destroys it.
        /// </summary>
        private readonly List<ActivityItem> _items = new List<ActivityItem>();

        //__________________________________________________________________________________________
        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Rebuilding on every enable makes the rows match the ids GetActivitiesIds returns for
            // the kind at that moment.
            RecreateItems();
            
            ActivitiesStatesModel.OnActivityStateChanged += ActivityStateHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            ActivitiesStatesModel.OnActivityStateChanged -= ActivityStateHandler;
            
            // Destroys any open settings panel with its handlers detached, so the next enable
            // starts with none.
            RemoveSettingsItemIfNeed();
        }
        
        //__________________________________________________________________________________________
        private void RecreateItems()
        {
            RemoveItems();
            CreateItems();
        }

        private void RemoveItems()
        {
            // Each row is unsubscribed and destroyed before the list is emptied.
            _items.ForEach(RemoveItem);
            _items.Clear();
        }

        private void CreateItems()
        {
            var ids = ActivityEntitiesModel.GetActivitiesIds(_activityKind);
            foreach (var id in ids)
            {
                CreateItem(id);
            }
        }

        private void CreateItem(int activityId)
        {
            var item = Instantiate(_itemPrefab, _transformItemsContainer);
            item.Init(activityId);
            item.OnWantWakeUp += WantWakeUpHandler;
            item.OnWantSleep += WantSleepHandler;
            item.OnWantSettings += WantSettingsHandler;
            item.UpdateState();
            // Activated only after Init, the handlers and UpdateState, so the row first appears
            // with its name and buttons already set.
            item.gameObject.SetActive(true);
            _items.Add(item);
        }

        private void RemoveItem(ActivityItem item)
        {
            item.OnWantWakeUp -= WantWakeUpHandler;
            item.OnWantSleep -= WantSleepHandler;
            item.OnWantSettings -= WantSettingsHandler;
            Destroy(item.gameObject);
        }

        //__________________________________________________________________________________________
        private void ActivityStateHandler(int id, ActivityState oldState, ActivityState newState)
        {
            UpdateItemState(id);
        }

        private void UpdateItemState(int id)
        {
            // Find returns null when the changed id has no row here, for example an activity of
            // another kind, and the update is then skipped.
            _items.Find(i => i.ActivityId == id)?.UpdateState();
        }
        
        private void WantWakeUpHandler(int id)
        {
            UpdateStateAndSend(id, true);
        }
        
        private void WantSleepHandler(int id)
        {
            UpdateStateAndSend(id, false);
        }
        
        private void WantSettingsHandler(int id)
        {
            // Any open panel is closed first, so choosing settings on a second row swaps panels
            // instead of stacking them.
            RemoveSettingsItemIfNeed();

            AddGameSettingsItemIfCan(id);
        }
        
        //__________________________________________________________________________________________
        private void UpdateStateAndSend(int id, bool isNonSleeping)
        {
            // Toggles membership in NonSleepingActivities. Waking adds an entry stamped with the
            // current server time only if none exists, and sleeping removes the entry only if one
            // is present. A repeated request changes nothing, but the record is still sent.
            var activities = SharedModel.GetOrInitServer<ActivitiesData>(ActivitiesDataId);
            var activity = activities.FindNonSleepingActivity(id);
            if (isNonSleeping && activity == null)
            {
                activities.NonSleepingActivities.Add(
                    new ActivityData { ActivityId = id, StartServerTime = Core.Services.Server.ServerService.GetServerTime() });
            }
            else if (!isNonSleeping && activity != null)
            {
                activities.NonSleepingActivities.Remove(activity);
            }

            // The sending state stays until the send callback calls SetStateAsSent.
            SetStateAsSending();
            CommunicationSystem.SendServerShared(activities, SetStateAsSent);
        }

        private void AddGameSettingsItemIfCan(int id)
        {
            // Activities that cannot have settings get no panel, so the click has no effect for
            // them.
            if (ActivitiesSettingsModel.CanHaveSettings(id))
            {
                var item = Instantiate(ActivitiesSettingsModel.GetSettingsPrefab(id), _transformSettingsContainer);
                _currentSettingsItem = item.GetComponent<BaseSettingsItem>();
                // Init sets the activity id that the panel's data lookup and its HandleData
                // filtering depend on.
                _currentSettingsItem.Init(id);
                // The panel's send start and send success are mapped onto this view's sending and
                // sent states.
                _currentSettingsItem.OnStartSending += SetStateAsSending;
                _currentSettingsItem.OnSendingSuccess += SetStateAsSent;
                _currentSettingsItem.OnWantClose += SettingsWantCloseHandler;
                _currentSettingsItem.gameObject.SetActive(true);
            }
        }

        private void SettingsWantCloseHandler()
        {
            // The row is refreshed while _currentSettingsItem still supplies the id. Settings
            // received in the meantime may now make the row's wake button visible.
            UpdateItemState(_currentSettingsItem.ActivityId);
            
            RemoveSettingsItemIfNeed();
        }
        
        private void RemoveSettingsItemIfNeed()
        {
            if (_currentSettingsItem != null)
            {
                // The game object is cached because the field is cleared before Destroy runs.
                GameObject gameObject = _currentSettingsItem.gameObject;
                _currentSettingsItem.OnStartSending -= SetStateAsSending;
                _currentSettingsItem.OnSendingSuccess -= SetStateAsSent;
                _currentSettingsItem.OnWantClose -= SettingsWantCloseHandler;
                _currentSettingsItem = null;
                Destroy(gameObject);
            }
        }
    }
}
