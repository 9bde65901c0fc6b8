/*
 * Drives one activity's life cycle from the state ActivitiesStatesModel reports and from a
 * ConditionsContainer. A Waking state subscribes to the conditions and prepares a run as soon as
 * they hold. Preparation resets the activity's data, requests server data, marks the run as
 * prepared and informs the chat service, and subclasses then call StartActivityRunning. A Running
 * activity whose conditions stop holding finishes, and a switch to Sleeping finishes a run that
 * was Running before unsubscribing. Start and finish show optional messages whose format arguments
 * subclasses can supply.
 */
using System.Collections.Generic;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model.Interfaces;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Entities;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Entities.Activity
{
    public abstract class BaseActivity : BaseEntity, IActivityEntity, IWithEnumAttributes
    {
        [SerializeField] private string _startMessage;
        [SerializeField] private string _startButton = "cmn.Cool";
        [SerializeField] private string _finishMessage;
        [SerializeField] private string _finishButton = "cmn.Cool";
        /// <summary>
        /// FormerlySerializedAs loads values saved under _gameId into this field.
        /// </summary>
        [FormerlySerializedAs("_gameId"), ActivityEnum]
        [SerializeField] private int _activityId;
        [SerializeField] private ConditionsContainer _conditionsToRun;

        public int ActivityId => _activityId;
        public virtual ActivityKind ActivityKind => ActivityKind.Default;

        protected virtual string StartMessage => _startMessage;
        protected virtual string FinishMessage => _finishMessage;
        protected virtual string StartButton => _startButton;
        protected virtual string FinishButton => _finishButton;

        #region MonoBehaviour

        protected virtual void OnEnable()
        {
            ActivityEntitiesModel.RegisterEntity(this);
            ActivitiesStatesModel.OnActivityStateChanged += ActivityStateChangedHandler;
            // Treats the current state as a change from Sleeping, so an activity already Running
            // at enable is not finished, while a Waking one wakes up and evaluates its conditions.
            SleepOrWakeUp(ActivityState.Sleeping, ActivitiesStatesModel.GetActivityState(_activityId));
        }

        protected virtual void OnDisable()
        {
            ActivityEntitiesModel.UnregisterEntity(this);
            ActivitiesStatesModel.OnActivityStateChanged -= ActivityStateChangedHandler;
        }

        protected void OnValidate()
        {
            if (_conditionsToRun == null)
            {
                // Runs in the editor; it reuses a ConditionsContainer on the same object or adds
                // one, so _conditionsToRun is set before play.
                _conditionsToRun = TryGetComponent(out ConditionsContainer found) ? found : gameObject.AddComponent<ConditionsContainer>();
            }
        }

        #endregion

        #region Private

        protected virtual void Sleep()
        {
            _conditionsToRun.OnStateChanged -= StartOrFinishGameRunning;
        }

        protected virtual void WakeUp()
        {
            // Subscribing before the first evaluation lets later condition changes start or finish
            // the run as well.
            _conditionsToRun.OnStateChanged += StartOrFinishGameRunning;
            StartOrFinishGameRunning();
        }

        protected virtual void PrepareActivityRunning()
        {
            ResetActivityData();
            // The shown subclasses extend this by calling base first, so every level's request is
            // sent from here, with the universal data requested first.
            RequestActivityDataFromServer();
            ActivitiesStatesModel.PrepareActivityRunning(_activityId);
            ChatService.HandleActivityPrepareRunning(_activityId, ActivityServerDataIds, ActivitySessionDataIds);
        }

        protected virtual void StartActivityRunning()
        {
            ActivitiesStatesModel.StartActivityRunning(_activityId);
            Message.ShowIfNotEmpty(StartMessage, StartButton, StartForFormat);
        }

        protected virtual void FinishActivityRunning()
        {
            ActivitiesStatesModel.FinishActivityRunning(_activityId);
            ChatService.HandleActivityFinish(_activityId);
            Message.ShowIfNotEmpty(FinishMessage, FinishButton, FinishForFormat);
        }

        protected virtual void RequestActivityDataFromServer()
        {
            CommunicationSystem.RequestActivityUntilSuccess<UniversalServerActivityData>(ActivityId, DataIds.Universal, 5f);
        }

        private void ResetActivityData()
        {
            ActivitiesModel.ResetDataFor(ActivityId);
        }

        private void ActivityStateChangedHandler(int id, ActivityState oldState, ActivityState newState)
        {
            if (_activityId == id)
            {
                // State events arrive for every activity; only this id is handled.
                SleepOrWakeUp(oldState, newState);
            }
        }

        private void SleepOrWakeUp(ActivityState oldState, ActivityState newState)
        {
            // States other than Sleeping and Waking change nothing here; a Running activity is
            // handled by StartOrFinishGameRunning.
            switch (newState)
            {
                case ActivityState.Sleeping:
                    FinishGameRunningIfWas(oldState);
                    Sleep();
                    break;
                case ActivityState.Waking:
                    WakeUp();
                    break;
            }
        }

        private void FinishGameRunningIfWas(ActivityState oldState)
        {
            if (oldState == ActivityState.Running)
            {
                // Only a run that was Running is finished, so going from Waking to Sleeping shows
                // no finish message.
                FinishActivityRunning();
            }
        }

        private void StartOrFinishGameRunning()
        {
            ActivityState state = ActivitiesStatesModel.GetActivityState(_activityId);
            bool areConditionsRespected = _conditionsToRun.AreRespected;

            // Example: Waking with conditions met prepares the run, and Running with conditions
            // lost finishes it; Running with conditions held, or Waking without them, does
            // nothing.
            switch (state)
            {
                case ActivityState.Running:
                    if (!areConditionsRespected)
                    {
                        FinishActivityRunning();
                    }
                    break;
                case ActivityState.Waking:
                    if (areConditionsRespected)
                    {
                        PrepareActivityRunning();
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Subclasses replace these lists by overriding; they are handed to ChatService when a run
        /// is prepared.
        /// </summary>
        protected virtual List<int> ActivityServerDataIds { get; } = new List<int> { 0 };
        protected virtual List<int> ActivitySessionDataIds { get; } = new List<int> { 0 };

        /// <summary>
        /// With an empty array, start and finish messages get no format arguments unless a subclass
        /// overrides them.
        /// </summary>
        protected virtual object[] StartForFormat { get; } = System.Array.Empty<object>();
        protected virtual object[] FinishForFormat { get; } = System.Array.Empty<object>();
    }
}
