/*
 * An inclusive span of location ids: Contains is true when _start ≤ id ≤ _end, so a span with
 * _start > _end matches nothing.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Data {
    using System;
    using EnumAttributes;

    [Serializable]
    public class LocationRange {
        [LocationEnum] public int _start;
        [LocationEnum] public int _end;

        public bool Contains(int locationId) {
            return locationId >= _start && locationId <= _end;
        }
    }
}
