/*
 * Serialized description of one culling zone: a box given by bounds, extra angles and a transform,
 * a kind that picks its draw passes, and objects to toggle. Runtime fields carry its computed pose
 * and last visibility.
 */
using PrinoNo.RenderingLib.Modules.Culling.Model.Enumerations;
using System;
using UnityEngine;

namespace PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders
{
   [Serializable]
   public class CullingZoneData
   {
      /// <summary>
      /// Sorting Zones with this groups zones of equal kind together in enum order, which the pass
      /// offsets in CullingModule rely on.
      /// </summary>
      public static readonly Comparison<CullingZoneData> Comparison = (lhs, rhs) => lhs._kind.CompareTo(rhs._kind);
      
      /// <summary>
      /// Write-depth and visibility-state ranges overlap at BlockerCanBeBlocked, so that kind both writes
      /// depth and receives a visibility state.
      /// </summary>
      public static readonly Func<CullingZoneData, bool> UsedForWriteDepth = d => d._kind <= CullingZoneKind.BlockerCanBeBlocked;
      public static readonly Func<CullingZoneData, bool> UsedForVisibilityStates = d => d._kind is >= CullingZoneKind.BlockerCanBeBlocked and <= CullingZoneKind.CanBeBlocked;
      public static readonly Func<CullingZoneData, bool> UsedForWriteDepthTransparent = d => d._kind == CullingZoneKind.TransparentBlocker;
      public static readonly Func<CullingZoneData, bool> UsedForRenderingLayerToggle = d => d._kind == CullingZoneKind.RenderingLayerToggle;

      /// <summary>
      /// Set by CullingModule from the readback; switchers enable their objects while any of their
      /// zones has it true.
      /// </summary>
      [NonSerialized] public bool State = false;
      
      public Bounds _bounds = new(Vector3.zero, Vector3.one);
      public Behaviour[] _behavioursToSwitch = Array.Empty<Behaviour>();
      public GameObject[] _gameObjectsToSwitch = Array.Empty<GameObject>();
      public Vector3 _angles;
      public CullingZoneKind _kind;
      public Transform _transform;
      
      /// <summary>
      /// Filled by CullingUtil.UpdateTransformationValues before the box corners are built.
      /// </summary>
      [NonSerialized] public Vector3 Position;
      [NonSerialized] public Quaternion Rotation;
   }
}
