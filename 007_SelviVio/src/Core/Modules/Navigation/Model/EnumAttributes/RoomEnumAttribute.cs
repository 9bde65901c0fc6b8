/*
 * Declares the room enum for [RoomEnum] fields and its container type, neither adding any members.
 */
namespace SelviVio.Core.Modules.Navigation.Model.EnumAttributes {
    using PrinoNo.EnumLib.Model.EnumAttributes;

    public class RoomEnumAttribute : BaseEnumAttribute {
    }

    public class RoomEnumContainer : BaseEnumContainer<RoomEnumAttribute> {
    }
}
