/*
 * Condition that holds when the activity chosen by _activityId is in the configured state; change
 * tracking comes from the base class.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model.Enumerations;
using UnityEngine;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Components.Conditions
{
    public class ActivityStateCondition : BaseActivityStateCondition, IWithEnumAttributes
    {
        [ActivityEnum]
        [SerializeField] private int _activityId;

        protected override bool IsConditionRespected()
        {
            // Exact equality: any other state, earlier or later, makes the condition false.
            return ActivitiesStatesModel.GetActivityState(_activityId) == _activityState;
        }
    }
}
