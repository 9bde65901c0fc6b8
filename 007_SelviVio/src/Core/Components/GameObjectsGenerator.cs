/*
 * Holds public settings for placing copies of a prefab: per-axis counts, spacing, local angles, a
 * centring flag, and an option to use listed transforms instead. It defines no methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Core.Components 
{
  [AddComponentMenu("selviVio/GameObjectsGenerator")]
  public class GameObjectsGenerator : MonoBehaviour 
  {
    public GameObject _prefab;
    
    public Vector3Int _numObjects = Vector3Int.one;

    public Vector3 _spaces = Vector3.right + Vector3.forward;

    public Vector3    _localAngles = Vector3.zero;
    public bool        _fromCenter = false;
    public bool        _useInsteadPositionsFrom = false;

    public List<Transform> _transforms = new();
  }
}
