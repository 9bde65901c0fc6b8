/*
 * Declares the server special-object id attribute and its container, adding nothing to their
 * bases.
 */
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.EnumAttributes
{
    public class SpecialObjectServerEnumAttribute : BaseEnumAttribute
    {
    }

    public class SpecialObjectServerEnumContainer : BaseEnumContainer<SpecialObjectServerEnumAttribute>
    {
    }
}
