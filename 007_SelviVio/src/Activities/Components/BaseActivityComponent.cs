/*
 * Base for components that act on one activity, whose id comes from an assigned
 * ActivityIdProvider. The generic form also reads that activity's typed settings from
 * ActivitiesSettingsModel, looked up afresh on each access.
 */
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data;
using SelviVio.Core.Model.Users;
using UnityEngine;

namespace SelviVio.Activities.Components
{
    public abstract class BaseActivityComponent<T> : BaseActivityComponent where T : BaseSettingsData, new()
    {
        protected T Settings => ActivitiesSettingsModel.GetSettings<T>(ActivityId);
    }

    public abstract class BaseActivityComponent : MonoBehaviour
    {
        [SerializeField] private ActivityIdProvider _activityIdProvider;

        protected int ActivityId => _activityIdProvider.ActivityId;

        #region Protected

        protected bool IsActivityStartIdAsInUniversalSessionUser()
        {
            // True only when the current universal session's Long value equals the provider's
            // ActivityStartId.
            return UsersModel.CurrentUniversalSession.Data.Long == _activityIdProvider.ActivityStartId;
        }

        #endregion
    }
}
