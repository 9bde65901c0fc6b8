/*
 * Empty enum attribute and container; all behaviour comes from the EnumLib base classes.
 */
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.Activities.Model.EnumAttributes
{
    public class ActivityEnumAttribute : BaseEnumAttribute
    {
    }

    public class ActivityEnumContainer : BaseEnumContainer<ActivityEnumAttribute>
    {
    }
}
