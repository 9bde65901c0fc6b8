/*
 * Describes a location with its zone and map-label settings, plus a component that keeps it
 * registered with NavigationModule while enabled. Tracked locations are tested in ascending
 * _order, so where zones overlap the lowest order wins.
 */
namespace SelviVio.Core.Modules.Navigation.Model.DataHolders {
    using System;
    using PrinoNo.CoreLib.Attributes;
    using PrinoNo.CoreLib.Patterns.DataHolder;
    using PrinoNo.EnumLib.Model.Interfaces;
    using EnumAttributes;
    using SelviVio.Libs.GeometryLib.Model.Data;
    using UnityEngine;

    [Serializable]
    public class LocationData {
        [LocationEnum] public int _locationId = 1;
        [Range255] public int _order = 255;
        public ZoneData _zone = new();
        
        public bool _isVisibleOnMap = true;
        public bool _isTracked;
        public string _nameOnMapLocalizationId;
        public bool _overrideOnMapPosition;
        public Vector2 _overridenPosition;

        /// <summary>
        /// Sorts ascending by _order, so an order of 10 sorts before the default 255.
        /// </summary>
        public static readonly Comparison<LocationData> Comparison = (lhs, rhs) => lhs._order.CompareTo(rhs._order);
    }

    public class LocationHolder : DataHolder<LocationData>, IWithEnumAttributes {
        /// <summary>
        /// Registration follows the enabled state, so a disabled holder's location is neither
        /// listed for the map nor tracked.
        /// </summary>
        private void OnEnable() {
            NavigationModule.RegisterLocation(_data);
        }

        private void OnDisable() {
            NavigationModule.UnregisterLocation(_data);
        }
    }
}
