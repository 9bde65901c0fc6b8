/*
 * Static lists filled by Init from holders, plus the id list rebuilt on each world-part update and
 * two selectors used by its query.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Modules.World.Model.DataHolders;

namespace SelviVio.App.Modules.World
{
    public partial class WorldModule
    {
        private static readonly List<SpecialObjectData> SpecialObjects = new List<SpecialObjectData>();
        private static readonly List<WorldPartData> WorldParts = new List<WorldPartData>();
        private static readonly List<WorldPartsGroupData> WorldPartsGroups = new List<WorldPartsGroupData>();

        /// <summary>
        /// Can hold duplicates when groups share ids; lookups only use Contains, so duplicates
        /// don't change results.
        /// </summary>
        private static readonly List<int> ActiveWorldPartsIds = new List<int>();

        private static readonly Func<WorldPartsGroupData, bool> GroupRespected = g => g._conditions.AreRespected;
        private static readonly Func<WorldPartsGroupData, IEnumerable<int>> GroupWorldParts = g => g._worldParts;
    }
}
