/*
 * Base for conditions about one activity, whose id is read from a serialized provider each time
 * ActivityId is accessed.
 */
using SelviVio.Activities.Components.Providers;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Components.Conditions
{
    public abstract class BaseActivityCondition : BaseCondition
    {
        [SerializeField] private ActivityIdProvider _activityIdProvider;

        protected int ActivityId => _activityIdProvider.ActivityId;
    }
}
