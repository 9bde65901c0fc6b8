/*
 * Serializable settings and per-frame runtime state of one trigger. Designers set how the trigger
 * is detected, its kind, priority, angle limits and zone. TriggeringSystem writes the
 * NonSerialized fields while the trigger is detected. Those fields describe the current
 * activation.
 */
using System;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Systems.Triggering.Model.DataHolders
{
    [Serializable]
    public class TriggerData
    {
        /// <summary>
        /// Ascending by squared distance, so the nearest trigger sorts first; TriggeringSystem uses
        /// it to pick the closest character-position trigger.
        /// </summary>
        public static readonly Comparison<TriggerData> Comparison =
            (lhs, rhs) => lhs.SqrDistance.CompareTo(rhs.SqrDistance);

        [Header("Must be null, if no need additional conditions")]
        public ConditionsContainer _conditions;
        public TriggerDetectMode _detectMode;
        [Header("Priority for User Action / One At Once triggers")]
        public bool _hasLowPriority;
        public TriggerKind _kind;

        [Header("Used for Outer Colliders Physics Mode")]
        public LayerMask _targetLayerMask;
        public TriggerDetectMode _targetDetectMode;

        [Header("Can be also used with non-Character Position Modes")]
        public bool _useZoneConstraint;

        /// <summary>
        /// Runtime values written by TriggeringSystem; LastFrame and LastTime record when the
        /// current activation began, not the latest detection.
        /// </summary>
        [NonSerialized]
        public int LastFrame;
        [NonSerialized]
        public bool LastIsUserAction;
        [NonSerialized]
        public Vector3 LastPoint;
        [NonSerialized]
        public bool LastState;
        [NonSerialized]
        public float LastTime;
        /// <summary>
        /// Only filled for single-slot character-position candidates, as the squared distance from
        /// character to zone position.
        /// </summary>
        [NonSerialized]
        public float SqrDistance;

        /// <summary>
        /// Values of 180 or more turn the angle checks off, since Vector3.Angle never exceeds 180.
        /// </summary>
        public float _maxAngleToCharacter = 180;
        /// <summary>
        /// Fraction of Screen.height: 0.2 on a 1080-pixel screen allows taps within 216 pixels of
        /// the trigger's projected point.
        /// </summary>
        public float _maxUserActionTapRelativeDistance = .2f;
        public float _maxViewAngle = 180;
        public ZoneData _zone = new ZoneData();
    }
}
