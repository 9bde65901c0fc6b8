/*
 * Inspector-configured spawn group: a location, prefabs used in rotation, the batch size per
 * spawn, and the group count at or below which a respawn is allowed.
 */
using SelviVio.Core.Modules.Navigation.Model.EnumAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Gathering.Model.Data
{
  [System.Serializable]
  public class SpawnGroup
  {
    [LocationEnum]
    [SerializeField] public int _locationId;
    [SerializeField] public List<GameObject> _prefabs;
    [SerializeField] public int _numToSpawn = 50;
    [SerializeField] public int _maxNumToReSpawn = 5;
  }
}
