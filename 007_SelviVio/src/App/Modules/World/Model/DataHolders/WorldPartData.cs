/*
 * Links a scene object to a world-part id; WorldModule requests the active state for that object
 * whenever any group with respected conditions lists the id. The holder supplies these entries.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.App.Modules.World.Model.Enumerations;

namespace SelviVio.App.Modules.World.Model.DataHolders
{
    [Serializable]
    public class WorldPartData
    {
        public GameObject _gameObject;

        [WorldPartEnum] public int _worldPartId;
        public WorldPartMode _mode = WorldPartMode.LoadRelease;
    }

    public class WorldPartHolder : DataHolder<WorldPartData>, IWithEnumAttributes
    {
    }
}
