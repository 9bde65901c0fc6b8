/*
 * Serialized pairing of a slot id, picked through the ActivitiesSlotsEnum attribute, with the
 * prefabs that SlotsModel adds to or removes from that slot.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Model.EnumAttributes;
using UnityEngine;

namespace SelviVio.Activities.Model.Data
{
    [Serializable]
    public class SlotsData
    {
        [ActivitiesSlotsEnum] [SerializeField] public int _slotsId;
        [SerializeField] public List<GameObject> _prefabs;
    }
}
