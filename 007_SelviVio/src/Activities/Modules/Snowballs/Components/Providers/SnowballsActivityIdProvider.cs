using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Modules.Snowballs.Entities;

namespace SelviVio.Activities.Modules.Snowballs.Components.Providers
{
    /// <summary>
    /// Exposes the id of the snowballs activity to components that need it.
    /// </summary>
    public class SnowballsActivityIdProvider : ActivityIdProvider<SnowballsActivity>
    {
    }
}
