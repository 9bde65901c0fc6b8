/*
 * Describes one scene object whose active state WorldModule derives from server-provided ids,
 * locally stored ids, or both, as chosen by its activation mode; the holder exposes these entries
 * for loading.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.App.Modules.World.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.DataHolders
{
    [Serializable]
    public class SpecialObjectData
    {
        public enum ActivationMode
        {
            Server = 0,
            Local = 1,
            Any = 2,
            Both = 3
        }

        [SpecialObjectServerEnum] public int _specialObjectServerId;
        [SpecialObjectLocalEnum] public int _specialObjectLocalId;

        public ActivationMode _activationMode;
        public GameObject _gameObject;
    }

    public class SpecialObjectHolder : DataHolder<SpecialObjectData>, IWithEnumAttributes
    {
    }
}
