/*
 * Tracks a lifecycle state per activity id and raises OnActivityStateChanged on every state write.
 * Single activities are moved to PreparingToRun, Running or back to Waking by explicit calls.
 * HandleActivitiesStates reconciles every enumerated activity id against incoming ActivitiesData,
 * waking the activities the data lists as non-sleeping and putting the rest to sleep.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.EnumAttributes;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Model;

namespace SelviVio.Activities.Model {
    public static class ActivitiesStatesModel {
        
        // 
        // EVENTS
        // 
        
        public static event Action<int, ActivityState, ActivityState> OnActivityStateChanged = (id, oldState, newState) => { };
        
        //
        // PRIVATE
        //
        
        private static readonly Dictionary<int, ActivityState> ActivityStateById = new Dictionary<int, ActivityState>();
        
        //
        // PUBLIC STATIC METHODS
        //
        
        public static ActivityState GetActivityState(int activityId) {
            return CollectionsUtil.GetOrDefault(activityId, ActivityStateById);
        }
        
        public static void PrepareActivityRunning(int activityId) {
            ChangeActivityState(activityId, ActivityState.PreparingToRun);
        }
        
        public static void StartActivityRunning(int activityId) {
            ChangeActivityState(activityId, ActivityState.Running);
        }
        
        public static void FinishActivityRunning(int activityId) {
            // A sleeping activity stays asleep, and any other state returns to Waking; for
            // example, Running becomes Waking.
            if (GetActivityState(activityId) != ActivityState.Sleeping) {
                ChangeActivityState(activityId, ActivityState.Waking);
            }
        }

        public static void HandleActivitiesStates(ActivitiesData data) {
            // The loop covers ids 0 to count-1, one per value of the activity enumeration.
            int count = EnumModel.GetEnumCount<ActivityEnumAttribute>();

            for (int id = 0; id < count; id++) {
                ActivityState state = GetActivityState(id);
                // An activity should be awake exactly when the data holds a non-sleeping entry for
                // its id.
                bool shouldBeRunning = data.FindNonSleepingActivity(id) != null;
                
                // Only crossings of the Sleeping boundary write a state. For example, a Running
                // activity that is still listed stays Running, and one that is no longer listed
                // goes straight to Sleeping.
                if (state == ActivityState.Sleeping && shouldBeRunning) {
                    ChangeActivityState(id, ActivityState.Waking);
                }
                else if (state != ActivityState.Sleeping && !shouldBeRunning) {
                    ChangeActivityState(id, ActivityState.Sleeping);
                }
            }
        }

        private static void ChangeActivityState(int id, ActivityState state) {
            ActivityState oldState = GetActivityState(id);
            // The new state is stored before the event fires, so handlers calling GetActivityState
            // already see it. The event fires even when the state did not change.
            ActivityStateById[id] = state;
            OnActivityStateChanged?.Invoke(id, oldState, state);
        }
    }
}
