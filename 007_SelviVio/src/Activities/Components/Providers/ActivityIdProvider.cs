/*
 * Supplies an activity id and a start id derived from it; the generic provider finds the id of an
 * activity of type T in the configured state.
 */
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Activities.Model.Utils;
using UnityEngine;

namespace SelviVio.Activities.Components.Providers
{
    public abstract class ActivityIdProvider : MonoBehaviour
    {
        public abstract int ActivityId { get; }

        public long ActivityStartId => ActivitiesUtil.GetActivityStartId(ActivityId);
    }

    public abstract class ActivityIdProvider<T> : ActivityIdProvider where T : class, IActivityEntity, new()
    {
        [SerializeField] protected ActivityState _activityState = ActivityState.Running;

        private int? _activityId;

        /// <summary>
        /// A found id is cached for good; a null result is not cached, so the lookup repeats on
        /// each access and 0 is returned meanwhile.
        /// </summary>
        public override int ActivityId => (_activityId ??= ActivitiesUtil.FindActivityId<T>(_activityState)) ?? 0;
    }
}
