/*
 * Declares the location enum used on [LocationEnum] fields: two persistent names held in one
 * shared static list with CanSlidePersistent set true, plus a container type for it.
 */
namespace SelviVio.Core.Modules.Navigation.Model.EnumAttributes {
    using System.Collections.Generic;
    using PrinoNo.EnumLib.Model.EnumAttributes;

    public class LocationEnumAttribute : BaseEnumAttribute {
        private static readonly List<string> Names = new() {
            "None",
            "StartSpawn",
        };

        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;
    }

    public class LocationEnumContainer : BaseEnumContainer<LocationEnumAttribute> {
    }
}
