/*
 * Declares the world-part id attribute and its container type.
 */
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.EnumAttributes
{
    public class WorldPartEnumAttribute : BaseEnumAttribute
    {
    }

    public class WorldPartEnumContainer : BaseEnumContainer<WorldPartEnumAttribute>
    {
    }
}
