/*
 * Each LateUpdate detects which triggers are active and fills three slots: one user-action
 * trigger, one one-at-once trigger and a list of many-at-once triggers. Detection runs in priority
 * order: a gaze raycast from the pointer, then a downward raycast at the character, then zone
 * checks on registered character-position triggers. A later source takes a slot only when the slot
 * is empty or its occupant has low priority. The result is compared with last frame's triggers.
 * State handlers fire for each trigger that entered or left, then process handlers fire for every
 * current trigger. All state is static and shared scene-wide.
 */
using System;
using System.Collections.Generic;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Utils;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Core.Systems;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using static SelviVio.Core.Constants.Layers;

namespace SelviVio.Core.Systems.Triggering
{
    public class TriggeringSystem : BaseMonoSystem<TriggeringSystem>
    {
        /// <summary>
        /// Indexed in parallel with TriggeringLayers: entry i is the ray length for layer i. It
        /// needs at least as many entries as TriggeringLayers has.
        /// </summary>
        private static readonly float[] MaxDetectDistances =
        {
            5,
            25,
            50,
            100,
            500,
            200
        };

        /// <summary>
        /// Outer-collider triggers match any collider whose layer is in their target mask, whatever
        /// object holds it.
        /// </summary>
        private static readonly List<TriggerData> OuterCollidersTriggers = new List<TriggerData>();
        /// <summary>
        /// Character-position triggers grouped by kind; lists are created on first lookup.
        /// </summary>
        private static readonly TriggersByKind PositionTriggersByKind = new TriggersByKind();

        private static readonly HandlersByTrigger ProcessHandlers = new HandlersByTrigger();
        private static readonly HandlersByTrigger StateHandlers = new HandlersByTrigger();

        /// <summary>
        /// Many-at-once triggers active as of the previous frame; kept across frames so entries and
        /// exits can be found.
        /// </summary>
        private static readonly List<TriggerData> CurrentManyAtOnce = new List<TriggerData>();

        /// <summary>
        /// Ascending hit distance, so nearer hits are handled first and a blocker hides everything
        /// behind it.
        /// </summary>
        private static readonly IComparer<RaycastHit> HitDistanceComparer =
            Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));

        /// <summary>
        /// Camera and character values captured once per frame before detection.
        /// </summary>
        private static DetectingValues Values { get; } = new DetectingValues();

        private static List<TriggerData> ResultManyBuffer { get; } = new List<TriggerData>();
        /// <summary>
        /// Shared scratch list: first position candidates, later the list of triggers whose state
        /// changed. Detection must finish before HandleDetectResults clears it.
        /// </summary>
        private static List<TriggerData> TriggersBuffer { get; } = new List<TriggerData>();

        private static List<TriggerHolder> TriggerHoldersBuffer { get; } = new List<TriggerHolder>();

        /// <summary>
        /// Triggers occupying the single slots since the last frame; null when the slot is empty.
        /// </summary>
        private static TriggerData _currentUserAction;
        private static TriggerData _currentOneAtOnce;

        public static void AddProcessHandler(TriggerData data, Action handler)
        {
            GetProcessHandlers(data).Add(handler);
        }

        public static void AddStateHandler(TriggerData data, Action handler)
        {
            GetStateHandlers(data).Add(handler);
        }

        public static void RemoveProcessHandler(TriggerData data, Action handler)
        {
            GetProcessHandlers(data).Remove(handler);
        }

        public static void RemoveStateHandler(TriggerData data, Action handler)
        {
            GetStateHandlers(data).Remove(handler);
        }

        /// <summary>
        /// Only character-position and outer-collider triggers are stored. Gaze and character
        /// physics triggers are found from the hit collider's TriggerHolder. Registering twice adds
        /// a duplicate entry.
        /// </summary>
        public static void RegisterTrigger(TriggerData data)
        {
            if (data._detectMode == TriggerDetectMode.CharacterPosition)
            {
                GetPositionTriggers(data._kind).Add(data);
            }
            else if (data._detectMode == TriggerDetectMode.OuterCollidersPhysics)
            {
                OuterCollidersTriggers.Add(data);
            }
        }

        public static void UnregisterTrigger(TriggerData data)
        {
            if (data._detectMode == TriggerDetectMode.CharacterPosition)
            {
                GetPositionTriggers(data._kind).Remove(data);
            }
            else if (data._detectMode == TriggerDetectMode.OuterCollidersPhysics)
            {
                OuterCollidersTriggers.Remove(data);
            }
        }

        private void LateUpdate()
        {
            ProcessTriggering();
        }

        private static void DetectByGazePhysics
        (
            ref TriggerData user,
            ref TriggerData one,
            ICollection<TriggerData> many
        )
        {
            // Gaze detection is skipped entirely while the input module disallows gaze.
            if (InputModule.CanGaze)
            {
                DetectByPhysics(TriggerDetectMode.GazePhysics, ref user, ref one, many);
            }
        }

        private static void DetectByCharacterPhysics
        (
            ref TriggerData user,
            ref TriggerData one,
            ICollection<TriggerData> many
        )
        {
            DetectByPhysics(TriggerDetectMode.CharacterPhysics, ref user, ref one, many);
        }

        private static void DetectByPhysics
        (
            TriggerDetectMode mode,
            ref TriggerData user,
            ref TriggerData one,
            ICollection<TriggerData> many
        )
        {
            // Gaze casts through the last pointer position. The character ray starts one up vector
            // above the character and points straight down.
            Ray ray = mode == TriggerDetectMode.GazePhysics ?
                Values.Camera.ScreenPointToRay(InputModule.LastPointerPosition) :
                new Ray(Values.CharacterPosition + Values.CharacterUp, -Values.CharacterUp);
            // Each triggering layer gets its own raycast and length, so a far layer is not cut
            // short by a near one's distance.
            for (int i = 0; i < TriggeringLayers.Length; ++i)
            {
                int layer = TriggeringLayers[i];
                float maxDistance = MaxDetectDistances[i];

                // Blockers are included in the mask so a blocker in front of a trigger can stop
                // the ray.
                int layerMask = TriggerBlockers | PhysicsUtil.GetLayerMask(layer);

                int num = Physics.RaycastNonAlloc(ray, PhysicsUtil.Results, maxDistance, layerMask);
                HandlePhysicsResults(num, layer, mode, ref user, ref one, many);
            }
        }

        private static void HandlePhysicsResults
        (
            int num,
            int layer,
            TriggerDetectMode mode,
            ref TriggerData user,
            ref TriggerData one,
            ICollection<TriggerData> many
        )
        {
            // RaycastNonAlloc gives hits in no set order, so the first num entries are sorted by
            // distance.
            Array.Sort(PhysicsUtil.Results, 0, num, HitDistanceComparer);
            for (int i = 0; i < num; ++i)
            {
                RaycastHit hit = PhysicsUtil.Results[i];
                GameObject hitGo = hit.collider.gameObject;
                int hitLayer = hitGo.layer;
                Vector3 point = hit.point;
                // The nearest blocker ends this layer's processing; triggers behind it are
                // ignored.
                if (PhysicsUtil.Contains(TriggerBlockers, hitLayer))
                {
                    return;
                }

                if (hitLayer == layer && TryGetTrigger(hitGo, hitLayer, mode, out TriggerData data))
                {
                    // A fresh null slot always accepts, so every respected many-at-once hit is
                    // added; a non-null value only signals a match.
                    TriggerData manyBuffer = null;

                    // Each call only acts when the trigger's kind matches, so at most one of the
                    // three takes the trigger.
                    HandlePhysicsResult(point, data, TriggerKind.UserAction, ref user);
                    HandlePhysicsResult(point, data, TriggerKind.OneAtOnce, ref one);
                    HandlePhysicsResult(point, data, TriggerKind.ManyAtOnce, ref manyBuffer);

                    if (manyBuffer != null)
                    {
                        many.Add(data);
                    }
                }
            }
        }

        /// <summary>
        /// Outer-collider triggers are checked first: the first registered one with this mode whose
        /// mask holds the hit layer wins. Otherwise the first TriggerHolder on the hit object or an
        /// active parent whose detect mode matches is used.
        /// </summary>
        private static bool TryGetTrigger(GameObject hitGo, int hitLayer, TriggerDetectMode mode, out TriggerData data)
        {
            data = null;
            foreach (TriggerData trigger in OuterCollidersTriggers)
            {
                if (trigger._targetDetectMode == mode &&
                    PhysicsUtil.Contains(trigger._targetLayerMask, hitLayer))
                {
                    data = trigger;
                    return true;
                }
            }

            TriggerHoldersBuffer.Clear();
            hitGo.GetComponentsInParent(false, TriggerHoldersBuffer);
            foreach (TriggerHolder holder in TriggerHoldersBuffer)
            {
                data = holder._data;
                if (data._detectMode == mode)
                {
                    return true;
                }
            }

            return false;
        }

        private static void HandlePhysicsResult
        (
            in Vector3 point,
            TriggerData data,
            TriggerKind kind,
            ref TriggerData result
        )
        {
            // A low-priority occupant can be replaced. If a nearer low-priority trigger fills the
            // slot, a farther normal one then takes it. A third trigger cannot displace that one.
            if (CanChangeResult(result) && data._kind == kind && IsRespectedTrigger(data))
            {
                UpdateLastValues(data, point);
                result = data;
            }
        }

        private static void DetectByCharacterPosition
        (
            ref TriggerData user,
            ref TriggerData one,
            List<TriggerData> many
        )
        {
            // Runs after both physics passes, so it only fills slots they left empty or low
            // priority.
            DetectByCharacterPosition(TriggerKind.UserAction, ref user);
            DetectByCharacterPosition(TriggerKind.OneAtOnce, ref one);
            // Every respected many-at-once position trigger is collected and marked active.
            DetectByCharacterPosition(TriggerKind.ManyAtOnce, true);
            many.AddRange(TriggersBuffer);
        }

        /// <summary>
        /// Fills the slot with the respected trigger of this kind nearest the character, and only
        /// that winner gets its last values updated.
        /// </summary>
        private static void DetectByCharacterPosition(TriggerKind kind, ref TriggerData result)
        {
            if (CanChangeResult(result))
            {
                DetectByCharacterPosition(kind, false);
                if (TriggersBuffer.Count > 0)
                {
                    result = TriggersBuffer[0];
                    UpdateLastValues(result);
                }
            }
        }

        private static void DetectByCharacterPosition(TriggerKind kind, bool isMany)
        {
            TriggersBuffer.Clear();
            foreach (TriggerData data in GetPositionTriggers(kind))
            {
                if (IsRespectedTrigger(data))
                {
                    TriggersBuffer.Add(data);
                    if (isMany)
                    {
                        UpdateLastValues(data);
                    }
                    else
                    {
                        // Single-slot candidates only get a distance for sorting; the winner alone
                        // is marked active afterwards.
                        data.SqrDistance = (Values.CharacterPosition - data._zone.Position).sqrMagnitude;
                    }
                }
            }

            if (!isMany)
            {
                TriggersBuffer.Sort(TriggerData.Comparison);
            }
        }

        /// <summary>
        /// With no main camera or character, nothing runs, the current triggers stay as they are,
        /// and no handlers fire.
        /// </summary>
        private static void ProcessTriggering()
        {
            if (CamerasModule.TryGetCameraData(CameraKind.Main, out CameraData cameraData) &&
                NavigationModule.TransformCharacter != null)
            {
                UpdateDetectingValues(cameraData);
                // Order matters: detection fills the slots, the user-action filter may then empty
                // one, and only then are results compared with last frame.
                DetectTriggers(out TriggerData user, out TriggerData one, ResultManyBuffer);
                HandleUserActionTrigger(ref user);
                HandleDetectResults(user, one, ResultManyBuffer);
            }
        }

        private static void UpdateDetectingValues(CameraData cameraData)
        {
            Values.Camera = cameraData._camera;
            // The camera direction is inverted so it points back toward the camera. A trigger
            // facing the camera then has its forward near this vector.
            Values.CameraForwardInv = -cameraData._transform.forward;
            Values.CharacterPosition = NavigationModule.TransformCharacter.position;
            Values.CharacterUp = NavigationModule.TransformCharacter.up;
        }

        private static void DetectTriggers
        (
            out TriggerData user,
            out TriggerData one,
            List<TriggerData> many
        )
        {
            // Slots start empty each frame, so a trigger stays current only if it is detected
            // again.
            user = null;
            one = null;
            many.Clear();

            DetectByGazePhysics(ref user, ref one, many);
            DetectByCharacterPhysics(ref user, ref one, many);
            DetectByCharacterPosition(ref user, ref one, many);
        }

        /// <summary>
        /// When user actions are disallowed the user slot is emptied, which makes the current user
        /// trigger count as left. Otherwise LastIsUserAction is true for a key action. For a tap it
        /// is true when the trigger's LastPoint projects in front of the camera (z &gt; 0) within
        /// the allowed pixel radius of the pointer.
        /// </summary>
        private static void HandleUserActionTrigger(ref TriggerData user)
        {
            user = InputModule.CanUserAction ? user : null;
            if (user != null)
            {
                bool value = InputModule.IsUserActionByKey;
                if (!value && InputModule.IsUserActionByTap)
                {
                    Vector3 point = Values.Camera.WorldToScreenPoint(user.LastPoint);
                    Vector2 triggerPoint = new Vector2(point.x, point.y) - InputModule.LastPointerPosition;
                    float maxDistance = Screen.height * user._maxUserActionTapRelativeDistance;
                    value = point.z > 0 && triggerPoint.sqrMagnitude <= maxDistance * maxDistance;
                }

                user.LastIsUserAction = value;
            }
        }

        private static void HandleDetectResults(TriggerData user, TriggerData one, ICollection<TriggerData> resultManyBuffer)
        {
            // TriggersBuffer now collects triggers whose state changed; state handlers run before
            // any process handlers.
            TriggersBuffer.Clear();
            HandleDetectResults(ref _currentUserAction, user, TriggersBuffer);
            HandleDetectResults(ref _currentOneAtOnce, one, TriggersBuffer);
            HandleDetectResults(resultManyBuffer, TriggersBuffer);

            HandleStateChanged();
            HandleProcess();
        }

        private static void HandleDetectResults(ref TriggerData current, TriggerData result, ICollection<TriggerData> toHandleState)
        {
            // The same trigger in consecutive frames is no change and raises no state event.
            if (ReferenceEquals(current, result)) return;
            if (current != null)
            {
                // The outgoing trigger is marked inactive and notified; an incoming one already
                // has LastState true from UpdateLastValues.
                current.LastState = false;
                toHandleState.Add(current);
            }
            current = result;
            if (result != null)
            {
                toHandleState.Add(result);
            }
        }

        /// <summary>
        /// Compares last frame's list with this frame's and removes matches from the detected list,
        /// leaving only new entries. Iterating backwards keeps RemoveAt from skipping items.
        /// Example: current {A,B}, detected {B,C}: A is marked inactive and notified, B is
        /// unchanged, C is added and notified.
        /// </summary>
        private static void HandleDetectResults(ICollection<TriggerData> resultManyBuffer, List<TriggerData> toHandleState)
        {
            for (int i = CurrentManyAtOnce.Count - 1; i >= 0; --i)
            {
                TriggerData data = CurrentManyAtOnce[i];
                if (resultManyBuffer.Contains(data))
                {
                    resultManyBuffer.Remove(data);
                }
                else
                {
                    data.LastState = false;
                    toHandleState.Add(data);
                    CurrentManyAtOnce.RemoveAt(i);
                }
            }

            CurrentManyAtOnce.AddRange(resultManyBuffer);
            toHandleState.AddRange(resultManyBuffer);
        }

        private static void HandleStateChanged()
        {
            foreach (TriggerData data in TriggersBuffer)
            {
                HandleStateChanged(data);
            }
        }

        /// <summary>
        /// Process handlers fire every frame for each current trigger, including those that entered
        /// this frame.
        /// </summary>
        private static void HandleProcess()
        {
            if (_currentUserAction != null)
            {
                HandleProcess(_currentUserAction);
            }
            if (_currentOneAtOnce != null)
            {
                HandleProcess(_currentOneAtOnce);
            }
            foreach (TriggerData data in CurrentManyAtOnce)
            {
                HandleProcess(data);
            }
        }

        private static void HandleProcess(TriggerData data)
        {
            TryCatchUtil.TryInvoke(GetProcessHandlers(data));
        }

        private static void HandleStateChanged(TriggerData data)
        {
            TryCatchUtil.TryInvoke(GetStateHandlers(data));
        }

        private static void UpdateLastValues(TriggerData data)
        {
            // Character-based triggers use their zone transform's position as the detected point.
            UpdateLastValues(data, data._zone._transform.position);
        }

        /// <summary>
        /// LastState distinguishes a new activation from a continuing one. A trigger inactive until
        /// now gets the current frame and time and a cleared user-action flag. An active one keeps
        /// them: entering at frame 100 and staying through frame 105 leaves LastFrame at 100.
        /// LastPoint is refreshed every call.
        /// </summary>
        private static void UpdateLastValues(TriggerData data, in Vector3 point)
        {
            data.LastIsUserAction = data.LastState && data.LastIsUserAction;
            data.LastPoint = point;
            data.LastFrame = data.LastState ? data.LastFrame : Time.frameCount;
            data.LastTime = data.LastState ? data.LastTime : Time.time;
            data.LastState = true;
        }

        private static bool CanChangeResult(TriggerData result)
        {
            // A slot is open when empty or when its occupant has low priority.
            return result == null || result._hasLowPriority;
        }

        /// <summary>
        /// Checks in order: optional conditions container, optional zone containing the character,
        /// then both angle limits against the zone transform's forward. With _maxAngleToCharacter
        /// at 90, the character must be in the half-space the trigger faces.
        /// </summary>
        private static bool IsRespectedTrigger(TriggerData data)
        {
            if (data._conditions != null && !data._conditions.AreRespected) return false;
            if (data._useZoneConstraint && !ZoneUtil.IsInZone(data._zone, Values.CharacterPosition)) return false;

            Vector3 position = data._zone._transform.position;
            Vector3 forward = data._zone._transform.forward;
            float maxAngle = data._maxAngleToCharacter;
            float maxViewAngle = data._maxViewAngle;

            if (maxAngle < 180 && Vector3.Angle(Values.CharacterPosition - position, forward) > maxAngle)
            {
                return false;
            }
            // The view check passes when the trigger's forward is within the limit of the
            // direction back toward the camera.
            return maxViewAngle >= 180 || Vector3.Angle(Values.CameraForwardInv, forward) <= maxViewAngle;
        }

        private static List<Action> GetProcessHandlers(TriggerData data)
        {
            // Adding or removing a handler works on this per-trigger list.
            return data.GetOrAddNew(ProcessHandlers);
        }

        private static List<Action> GetStateHandlers(TriggerData data)
        {
            return data.GetOrAddNew(StateHandlers);
        }

        private static List<TriggerData> GetPositionTriggers(TriggerKind kind)
        {
            return kind.GetOrAddNew(PositionTriggersByKind);
        }

        private class TriggersByKind : Dictionary<TriggerKind, List<TriggerData>> {}

        private class HandlersByTrigger : Dictionary<TriggerData, List<Action>> {}

        private class DetectingValues
        {
            public Camera Camera { get; set; }
            public Vector3 CameraForwardInv { get; set; }
            public Vector3 CharacterPosition { get; set; }
            public Vector3 CharacterUp { get; set; }
        }
    }
}
