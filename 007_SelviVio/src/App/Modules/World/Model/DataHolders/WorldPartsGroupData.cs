/*
 * Names a set of world-part ids that WorldModule treats as active while the group's conditions are
 * respected; any change in those conditions triggers a recompute of all parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.App.Modules.World.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.DataHolders
{
    [Serializable]
    public class WorldPartsGroupData
    {
        public ConditionsContainer _conditions;
        [WorldPartEnum] public List<int> _worldParts = new List<int>();
    }

    /// <summary>
    /// Unity adds a ConditionsContainer to the holder's object if one is missing.
    /// </summary>
    [RequireComponent(typeof(ConditionsContainer))]
    public class WorldPartsGroupHolder : DataHolder<WorldPartsGroupData>, IWithEnumAttributes
    {
    }
}
