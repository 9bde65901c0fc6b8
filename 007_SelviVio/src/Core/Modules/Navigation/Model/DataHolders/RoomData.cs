/*
 * Describes a box of rooms, each split into a grid of areas, laid out in the local space of
 * _transformRooms. The file also holds a component that registers the box with NavigationModule
 * while enabled.
 */
namespace SelviVio.Core.Modules.Navigation.Model.DataHolders {
    using System;
    using PrinoNo.CoreLib.Attributes;
    using PrinoNo.CoreLib.Patterns.DataHolder;
    using PrinoNo.EnumLib.Model.Interfaces;
    using EnumAttributes;
    using UnityEngine;

    [Serializable]
    public class RoomsData {
        public Transform  _transformRooms;
        [Range255] public byte _order = 255;
        [RoomEnum] public int _startRoomId = 1;
        /// <summary>
        /// Areas per room along x, y and z; the default 10×1×4 numbers each room's areas 1..40.
        /// </summary>
        public Vector3Int _numAreas = new Vector3Int(10, 1, 4);
        public Vector3Int _numRooms = Vector3Int.one;
        /// <summary>
        /// Local y of the box's floor. The box spans _offsetY to _offsetY + _size.y, but is centred
        /// on the transform along x and z.
        /// </summary>
        public float _offsetY = -1;
        public Vector3 _size = new(150, 5, 60);

        /// <summary>
        /// Lower orders are tested first, so they win where boxes overlap.
        /// </summary>
        public static readonly Comparison<RoomsData> Comparison = (lhs, rhs) => lhs._order.CompareTo(rhs._order);
    }

    public class RoomsHolder : DataHolder<RoomsData>, IWithEnumAttributes {
        private void OnEnable() {
            NavigationModule.RegisterRoomAreas(_data);
        }

        private void OnDisable() {
            NavigationModule.UnregisterRoomAreas(_data);
        }
    }
}
