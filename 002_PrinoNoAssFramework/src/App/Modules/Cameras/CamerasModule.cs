/*
 * Keeps a static registry of cameras by kind and, every LateUpdate, snaps each registered camera
 * to the anchor transform set for its kind and applies any pending target field of view. Cameras
 * enter through RegisterCamera and UnregisterCamera, while other code sets anchors and targets
 * through SetCameraAnchor and ChangeCameraFov. Per-camera flags written during that pass can be
 * read through WasPoseChanged, WasFovChanged and WasTeleported. Mode and extra-anchor members only
 * store values and raise events; the per-frame pass here does not read them. All fields are
 * static, so every instance shares the same state.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Core.Modules;
using System;
using System.Collections.Generic;

namespace PrinoNo.AssFramework.App.Modules.Cameras
{
    public class CamerasModule : BaseMonoModule<CamerasModule>
    {
        /// <summary>
        /// These flags are keyed by Camera and written only while its kind has an anchor or target
        /// FOV; after that they keep their last value.
        /// </summary>
        private static readonly Dictionary<Camera, bool> PoseChangedByCamera = new Dictionary<Camera, bool>();
        private static readonly Dictionary<Camera, bool> FovChangedByCamera = new Dictionary<Camera, bool>();
        private static readonly Dictionary<Camera, bool> TeleportedByCamera = new Dictionary<Camera, bool>();
        /// <summary>
        /// Entries are never removed, so each later pass re-applies the stored FOV whenever the
        /// camera's fieldOfView differs from it.
        /// </summary>
        private static readonly Dictionary<CameraKind, float> TargetFovByCameraKind = new Dictionary<CameraKind, float>();
        private static readonly Dictionary<CameraKind, Transform> AnchorByCameraKind = new Dictionary<CameraKind, Transform>();
        /// <summary>
        /// Lookups keep one camera per kind, while the list below keeps every registered camera,
        /// and the list is what gets processed each frame.
        /// </summary>
        private static readonly Dictionary<CameraKind, CameraData> CameraByKind = new Dictionary<CameraKind, CameraData>();
        private static readonly List<CameraData> CamerasData = new List<CameraData>();
        
        /// <summary>
        /// Empty default handlers let Invoke run without a null check.
        /// </summary>
        public static event Action<CameraData> OnCameraPoseUpdated = data => { };
        public static event Action OnCurrentModeChanged = () => { };
        public static event Action OnDefaultModeChanged = () => { };

        public static CameraMode CurrentMode { get; private set; } = CameraMode.ThirdPerson;
        public static CameraMode DefaultMode { get; private set; } = CameraMode.ThirdPerson;

        public static bool IsMainCameraAnchored { get; private set; }
        /// <summary>
        /// A distance in world units; the teleport test compares it squared.
        /// </summary>
        public static float MinTeleportDistance { get; private set; } = 5f;
        
        public static Transform CurrentExtraAnchor { get; private set; }
        public static Vector3 CurrentExtraAnchorMaxOffset { get; private set; }

        /// <summary>
        /// Both FirstPerson and ThirdPerson count as person mode.
        /// </summary>
        public static bool IsPersonMode => CurrentMode == CameraMode.FirstPerson || CurrentMode == CameraMode.ThirdPerson;
        public static bool IsSelfieMode => CurrentMode == CameraMode.Selfie;
        public static bool IsEyeMode => CurrentMode == CameraMode.Eye;
        public static bool IsDroneMode => CurrentMode == CameraMode.Drone;


        public static void RegisterCamera(CameraData data)
        {
            // A second camera of the same kind replaces the first in the lookup but is still
            // appended to the processing list.
            CameraByKind[data._cameraKind] = data;
            CamerasData.Add(data);
        }

        public static void UnregisterCamera(CameraData data)
        {
            CameraByKind.Remove(data._cameraKind);
            CamerasData.Remove(data);
        }

        /// <summary>
        /// Falls back to Camera.main when no camera of kind Main is registered.
        /// </summary>
        public static Camera GetMainCamera()
        {
            return TryGetCameraData(CameraKind.Main, out CameraData cameraData)
                ? cameraData._camera
                : Camera.main;
        }

        public static bool TryGetMainCamera(out Camera camera)
        {
            camera = GetMainCamera();
            return camera != null;
        }

        public static CameraData GetCameraData(CameraKind kind)
        {
            // Gives null when the kind is not registered.
            TryGetCameraData(kind, out CameraData cameraData);
            return cameraData;
        }
        
        public static bool TryGetCameraData(CameraKind kind, out CameraData cameraData)
        {
            cameraData = CollectionsUtil.GetOrNull<CameraKind, CameraData>(kind, CameraByKind);
            return cameraData != null;
        }

        public static void SetCameraAnchor(CameraKind kind, Transform anchor)
        {
            AnchorByCameraKind[kind] = anchor;
            // Once the Main kind is anchored the flag stays true; anchoring other kinds leaves it
            // unchanged, and only unsetting Main clears it.
            IsMainCameraAnchored = IsMainCameraAnchored || kind == CameraKind.Main;
        }

        public static void UnsetCameraAnchor(CameraKind kind)
        {
            AnchorByCameraKind.Remove(kind);
            IsMainCameraAnchored = IsMainCameraAnchored && kind != CameraKind.Main;
        }

        public static void ChangeExtraAnchor(Transform anchor, Vector3 maxOffset)
        {
            CurrentExtraAnchor = anchor;
            CurrentExtraAnchorMaxOffset = maxOffset;
        }

        public static void ChangeMinTeleportDistance(float value)
        {
            MinTeleportDistance = value;
        }
        
        /// <summary>
        /// The event fires even when the mode is the same as before.
        /// </summary>
        public static void ChangeCurrentMode(CameraMode mode)
        {
            CurrentMode = mode;
            OnCurrentModeChanged.Invoke();
        }
        
        public static void ChangeDefaultMode(CameraMode mode)
        {
            DefaultMode = mode;
            OnDefaultModeChanged.Invoke();
        }

        public static void ChangeCurrentModeToDefault()
        {
            ChangeCurrentMode(DefaultMode);
        }

        /// <summary>
        /// Ignored for unregistered kinds; the value is only applied during the next LateUpdate
        /// pass.
        /// </summary>
        public static void ChangeCameraFov(CameraKind kind, float fov)
        {
            if (TryGetCameraData(kind, out CameraData cameraData))
            {
                TargetFovByCameraKind[cameraData._cameraKind] = fov;
            }
        }
        
        public static void ChangeCameraFov(CameraKind kind, float deltaFov, float min, float max)
        {
            if (TryGetCameraData(kind, out CameraData cameraData))
            {
                // The delta starts from the camera's current fieldOfView, not from a pending
                // target: at 60 with +10 and range 30 to 70 the target becomes 70, and two calls
                // in one frame both start from 60.
                float newFov = Mathf.Clamp(cameraData._camera.fieldOfView + deltaFov, min, max);
                TargetFovByCameraKind[cameraData._cameraKind] = newFov;
            }
        }

        public static bool WasPoseChanged(Camera c)
        {
            // False for a camera that has never been processed.
            return PoseChangedByCamera.ContainsKey(c) && PoseChangedByCamera[c];
        }
        
        public static bool WasFovChanged(Camera c)
        {
            return FovChangedByCamera.ContainsKey(c) && FovChangedByCamera[c];
        }
        
        public static bool WasTeleported(Camera c)
        {
            return TeleportedByCamera.ContainsKey(c) && TeleportedByCamera[c];
        }

        /// <summary>
        /// Pose is handled before FOV for each camera, in registration order.
        /// </summary>
        private static void ProcessCameras()
        {
            foreach (CameraData cameraData in CamerasData)
            {
                ProcessCameraPose(cameraData);
                ProcessCameraFov(cameraData);
            }
        }

        private static void ProcessCameraPose(CameraData cameraData)
        {
            if (AnchorByCameraKind.ContainsKey(cameraData._cameraKind))
            {
                Transform cameraTransform = cameraData._transform;
                Pose anchorPose = AnchorByCameraKind[cameraData._cameraKind].GetPose();
                Pose cameraPose = cameraTransform.GetPose();

                // Squared distance avoids a square root: with MinTeleportDistance 5 the threshold
                // is 25, so a 6-unit gap (36) counts as a teleport.
                float sqrDistance = (anchorPose.position - cameraPose.position).sqrMagnitude;
                bool wasPoseChanged = cameraPose != anchorPose;

                PoseChangedByCamera[cameraData._camera] = wasPoseChanged;
                // Measured before snapping, from the gap between the camera and its anchor.
                TeleportedByCamera[cameraData._camera] = sqrDistance >= MinTeleportDistance * MinTeleportDistance;

                if (wasPoseChanged)
                {
                    // The camera copies the anchor's pose, and only then are listeners told.
                    cameraTransform.SetPose(anchorPose);
                    OnCameraPoseUpdated.Invoke(cameraData);
                }
            }
        }
        
        private static void ProcessCameraFov(CameraData cameraData)
        {
            if (TargetFovByCameraKind.ContainsKey(cameraData._cameraKind))
            {
                float targetFov = TargetFovByCameraKind[cameraData._cameraKind];
                float deltaFov = targetFov - cameraData._camera.fieldOfView;
                // Treats differences under about 0.0032 degrees as unchanged, so tiny drift causes
                // no write.
                bool wasFovChanged = deltaFov * deltaFov > 0.00001f;

                FovChangedByCamera[cameraData._camera] = wasFovChanged;

                if (wasFovChanged)
                {
                    cameraData._camera.fieldOfView = targetFov;
                }
            }
        }

        /// <summary>
        /// Runs the pose and FOV pass once per frame.
        /// </summary>
        private void LateUpdate()
        {
            ProcessCameras();
        }
    }
}
