/*
 * A set of location ids made of explicit ids plus inclusive ranges. Contains checks the list
 * first, then the ranges: ranges 3..5 with the list {9} match 4 and 9 but not 6.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Data {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using EnumAttributes;

    [Serializable]
    public class LocationsGroup {
        [LocationEnum] [SerializeField] private List<int> _locations = new();
        [SerializeField] private List<LocationRange> _ranges = new();
        
        public bool Contains(int locationId) {
            return _locations.Contains(locationId) || _ranges.Exists(r => r.Contains(locationId));
        }
    }
}
