/*
 * Two bases for conditions tied to activity state. The plain one subscribes to state changes of
 * every activity and re-evaluates on each one. The generic one holds when some activity of entity
 * type T is in the configured state. Subclasses of the plain base supply their own check.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Components.Conditions
{
	public abstract class BaseActivityStateCondition : BaseCondition
    {
        [SerializeField] protected ActivityState _activityState = ActivityState.Running;

        protected override void AddHandlersImpl()
        {
            ActivitiesStatesModel.OnActivityStateChanged += ActivityStateChangedHandler;
        }

        protected override void RemoveHandlersImpl()
        {
            ActivitiesStatesModel.OnActivityStateChanged -= ActivityStateChangedHandler;
        }

        /// <summary>
        /// Every activity's change triggers re-evaluation and the id and states are ignored, so any
        /// filtering must happen in IsConditionRespected.
        /// </summary>
        private void ActivityStateChangedHandler(int id, ActivityState oldState, ActivityState newState)
        {
            UpdateStateImpl();
        }
    }
    
    public abstract class BaseActivityStateCondition<T> : BaseActivityStateCondition
        where T : class, Model.Interfaces.IActivityEntity, new()
    {
        protected override bool IsConditionRespected()
        {
            // FindActivityId returns a nullable id; having a value means a matching activity
            // exists.
            return ActivitiesUtil.FindActivityId<T>(_activityState).HasValue;
        }
    }
}
