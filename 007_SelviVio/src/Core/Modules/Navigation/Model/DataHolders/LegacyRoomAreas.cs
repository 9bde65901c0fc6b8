/*
 * Scene component holding a serialized LegacyRoomAreasData: a transform, an order, a room id, the
 * rooms to observe, a starting area index and an X by Z area count. Unlike RoomsHolder, it does
 * not register anything with NavigationModule when enabled.
 */
namespace SelviVio.Core.Modules.Navigation.Model.DataHolders {
    using System;
    using System.Collections.Generic;
    using PrinoNo.CoreLib.Attributes;
    using EnumAttributes;
    using PrinoNo.CoreLib.Patterns.DataHolder;
    using PrinoNo.EnumLib.Model.Interfaces;
    using UnityEngine;

    public class LegacyRoomAreas : DataHolder<LegacyRoomAreasData>, IWithEnumAttributes {
    }

    [Serializable]
    public class LegacyRoomAreasData {
        public Transform _transformRoomAreas;
        [Range255] public int _order = 255;
        [RoomEnum] public int _roomId = 1;
        [RoomEnum] public List<int> _roomsToObserve = new() { 0 };
        [Range255] public int _startAreaIndex = 1;
        [Range255] public int _numAreasX = 10;
        [Range255] public int _numAreasZ = 10;
    }
}
