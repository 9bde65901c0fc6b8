/*
 * Room ids given as an explicit list plus inclusive RoomRange spans; RoomsGroupUtil.Contains tests
 * both.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Data {
    using System;
    using System.Collections.Generic;
    using EnumAttributes;

    [Serializable]
    public class RoomsGroup {
        [RoomEnum] public List<int> _rooms = new();
        public List<RoomRange> _roomRanges = new();
    }
}
