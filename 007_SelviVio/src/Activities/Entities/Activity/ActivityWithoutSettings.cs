/*
 * Activities with no settings to wait for start running right after preparation.
 */
namespace SelviVio.Activities.Entities.Activity
{
    public abstract class ActivityWithoutSettings : BaseActivity
    {
        #region BaseActivity

        protected override void PrepareActivityRunning()
        {
            base.PrepareActivityRunning();
            StartActivityRunning();
        }

        #endregion
    }
}
