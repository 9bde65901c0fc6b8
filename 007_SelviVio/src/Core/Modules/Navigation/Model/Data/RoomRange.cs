/*
 * An inclusive span of room ids, read by RoomsGroupUtil.Contains.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Data {
    using System;
    using EnumAttributes;

    [Serializable]
    public class RoomRange {
        [RoomEnum] public int _start;
        [RoomEnum] public int _end;
    }
}
