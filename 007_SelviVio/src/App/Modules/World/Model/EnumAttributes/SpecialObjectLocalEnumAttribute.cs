/*
 * Defines the attribute for local special-object ids with a fixed persistent name list, plus its
 * matching container.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.EnumAttributes
{
    public class SpecialObjectLocalEnumAttribute : BaseEnumAttribute
    {
        public override bool CanSlidePersistent => true;

        /// <summary>
        /// One static list, returned as the same instance on every Persistent read.
        /// </summary>
        private static readonly List<string> Names = new List<string>
        {
            "None", "Vegetation0", "Vegetation1", "Vegetation2", "Vegetation3"
        };

        public override List<string> Persistent => Names;
    }

    public class SpecialObjectLocalEnumContainer :
        BaseEnumContainer<SpecialObjectLocalEnumAttribute>
    {
    }
}
