/*
 * Places the Watcher camera anchor relative to the character each LateUpdate. The anchor is
 * registered with CamerasModule on enable and unregistered on disable. A default-mode change
 * switches to the new default only in person modes, and a current-mode change resets the field of
 * view and, in drone mode, seeds the drone position. Each frame the component applies zoom to the
 * field of view and builds a local pose from the current mode and spin input. It then pulls that
 * pose in front of walls, except in Eye mode, and finally moves the drone by keys.
 */
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.Core.Constants;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.App.Modules.Character.Components.My {
    public class Watcher : MonoBehaviour {
        /// <summary>
        /// Length of the ray that CorrectPoseByWalls casts back toward the anchor.
        /// </summary>
        private const float CollideOffset = 2f;
        private const float DroneSpeed = 6f;
        private const float DroneBoostedSpeed = 20f;
        /// <summary>
        /// Spin angles that map to the full extra-anchor offset in Eye mode.
        /// </summary>
        private const float MaxSpinX = 75;
        private const float MaxSpinY = 178;
        
        [SerializeField] private Vector3 _firstPersonPosition = new Vector3(0, 1.65f, 0.4f);
        [SerializeField] private Vector3 _thirdPersonPosition = new Vector3(0, 1.5f, -2f);
        /// <summary>
        /// The value RestoreThirdPersonPosition puts back after OverrideThirdPersonPosition.
        /// </summary>
        [SerializeField] private Vector3 _defaultThirdPersonPosition = new Vector3(0, 1.5f, -2f);
        [SerializeField] private Vector3 _selfiePosition = new Vector3(0, 1.6f, 1.25f);
        [SerializeField] private Vector3 _droneDefaultPosition = new Vector3(0, 2.5f, -2f);
        [SerializeField] private Transform _transformCharacter;
        [SerializeField] private Transform _transformCameraAnchor;
        [SerializeField] private float _maxFov = 60;
        [SerializeField] private float _maxFovSelfie = 90;
        [SerializeField] private float _minFov = 20;
        [SerializeField] private float _fovByZoomFactor = 30;
        
        private SelfieFeature.IManager _selfieManager;
        /// <summary>
        /// Held in world space and converted to the character's local space each frame.
        /// </summary>
        private Vector3 _dronePosition;

        public void OverrideThirdPersonPosition(Vector3 position) {
            _thirdPersonPosition = position;
        }
        
        public void RestoreThirdPersonPosition() {
            _thirdPersonPosition = _defaultThirdPersonPosition;
        }

        private void OnEnable() {
            CamerasModule.SetCameraAnchor(CameraKind.Watcher, _transformCameraAnchor);
            CamerasModule.OnDefaultModeChanged += CameraDefaultModeHandler;
            CamerasModule.OnCurrentModeChanged += CameraCurrentModeHandler;
            CamerasModule.ChangeCurrentModeToDefault();
        }

        private void Start() {
            _selfieManager = CharacterModule.GetMyLocalCharacter().SelfieManager;
        }

        private void LateUpdate() {
            UpdateCameraFov();
            UpdateCameraAnchorPose();
            // The drone moves after the anchor pose is set, so key movement shows up in the next
            // frame.
            MoveDroneIfNeed();
        }

        private void OnDisable() {
            CamerasModule.UnsetCameraAnchor(CameraKind.Watcher);
            CamerasModule.OnDefaultModeChanged -= CameraDefaultModeHandler;
            CamerasModule.OnCurrentModeChanged -= CameraCurrentModeHandler;
        }

        private void CameraCurrentModeHandler() {
            ResetCameraFov();
            if (CamerasModule.IsDroneMode) {
                // With the default (0, 2.5, -2), the drone starts 2.5 units up and 2 units behind
                // the character along the character's own axes.
                _dronePosition = _transformCharacter.TransformPoint(_droneDefaultPosition);
            }
        }

        private void ResetCameraFov() {
            CamerasModule.ChangeCameraFov(CameraKind.Watcher, _maxFov);
        }

        private void UpdateCameraFov() {
            if (InputModule.IsHudOrMiddleUiMode) {
                // Zoom is negated: DeltaZoom 0.1 with factor 30 gives -3 degrees, narrowing the
                // view. The limits passed are _minFov and either 90 in selfie mode or 60
                // otherwise.
                var deltaFov = -InputModule.DeltaZoom * _fovByZoomFactor;
                var maxFov = CamerasModule.IsSelfieMode ? _maxFovSelfie : _maxFov;
                CamerasModule.ChangeCameraFov(CameraKind.Watcher, deltaFov, _minFov, maxFov);
            }
        }

        private void UpdateCameraAnchorPose() {
            var localPosePosition = GetAnchorLocalPosition();
            var localPoseRotation = GetAnchorLocalRotation();
            var localPose = new Pose(localPosePosition, localPoseRotation);
            
            if (CamerasModule.CurrentMode != CameraMode.Eye) {
                CorrectPoseByWalls(ref localPose);
            }

            _transformCameraAnchor.SetLocalPose(localPose);
        }

        private Vector3 GetAnchorLocalPosition() {
            switch (CamerasModule.CurrentMode) {
                case CameraMode.FirstPerson: return _firstPersonPosition;
                case CameraMode.ThirdPerson: return _thirdPersonPosition;
                case CameraMode.Selfie: return _selfiePosition;
                case CameraMode.Eye: return GetEyeInLocalPosition();
                // Converted from world space to character-local space, matching the values the
                // other cases return.
                case CameraMode.Drone: return _transformCharacter.InverseTransformPoint(_dronePosition);
                default: return Vector3.zero;
            }
        }
        
        private Quaternion GetAnchorLocalRotation() {
            switch (CamerasModule.CurrentMode) {
                case CameraMode.Selfie: return GetSelfieLocalRotation();
                case CameraMode.Eye: return GetEyeInLocalRotation();
                default: return Quaternion.Euler(InputModule.SpinAngles);
            }
        }

        private Vector3 GetEyeInLocalPosition() {
            var extraAnchor = CamerasModule.CurrentExtraAnchor;
            var extraAnchorMaxOffset = CamerasModule.CurrentExtraAnchorMaxOffset;
            // The offset follows spin along the extra anchor's right and up axes. With a max x
            // offset of 0.2 and a spin y of 89, half of MaxSpinY, the shift is 0.1 to the left; a
            // spin x of 75 gives the full upward offset.
            var horiOffset = -extraAnchorMaxOffset.x * InputModule.SpinAngles.y / MaxSpinY * extraAnchor.right; 
            var vertOffset = extraAnchorMaxOffset.y * InputModule.SpinAngles.x / MaxSpinX * extraAnchor.up;
            var position = CamerasModule.CurrentExtraAnchor.position + horiOffset + vertOffset;
            return _transformCharacter.InverseTransformPoint(position);
        }

        private Quaternion GetSelfieLocalRotation() {
            var angles = InputModule.SpinAngles;
            // Any orientation other than Back adds 180 degrees of yaw.
            if (_selfieManager.CurrentCameraOrientation != SelfieFeature.CameraOrientation.Back) {
                return Quaternion.Euler(angles.x, angles.y + 180, 0);
            }

            return Quaternion.Euler(angles);
        }

        private Quaternion GetEyeInLocalRotation() {
            var extraAnchor = CamerasModule.CurrentExtraAnchor;
            // Removing the character's rotation turns the extra anchor's world rotation into a
            // character-local one.
            return Quaternion.Inverse(_transformCharacter.rotation) * extraAnchor.rotation; 
        }

        private void CorrectPoseByWalls(ref Pose localPose) {
            var characterAnchorPoint = _transformCharacter.TransformPoint(localPose.position);
            var cameraAnchorDirection = _transformCharacter.TransformDirection(localPose.forward);
            
            // The ray starts CollideOffset ahead of the anchor along its forward direction and
            // runs back to the anchor. If a Walls-layer collider lies in that span, the anchor
            // moves to the hit on the wall surface facing the point ahead. For example, a thin
            // wall 1.2 units ahead brings the anchor forward about 1.2 units.
            if (Physics.Raycast(characterAnchorPoint + cameraAnchorDirection * CollideOffset, -cameraAnchorDirection, out var hit, CollideOffset, (int)Layers.Walls)) {
                localPose.position = _transformCharacter.InverseTransformPoint(hit.point);
            }
        }

        private void MoveDroneIfNeed() {
            if (CamerasModule.IsDroneMode) {
                MoveDrone();    
            }
        }
        
        private void MoveDrone() {
            var speed = InputModule.IsSpeedBoost ? DroneBoostedSpeed : DroneSpeed;
            // At 60 frames per second this is 6 / 60 = 0.1 units per frame, or about 0.33 units
            // when boosted.
            var distance = Time.deltaTime * speed;

            // U/J, K/H and I/Y move along the anchor's forward, right and up axes. Keys held
            // together add up, so opposite keys cancel out.
            if (UnityEngine.Input.GetKey(KeyCode.U)) {
                _dronePosition += distance * _transformCameraAnchor.forward;
            }

            if (UnityEngine.Input.GetKey(KeyCode.J)) {
                _dronePosition -= distance * _transformCameraAnchor.forward;
            }
            
            if (UnityEngine.Input.GetKey(KeyCode.K)) {
                _dronePosition += distance * _transformCameraAnchor.right;
            }
            
            if (UnityEngine.Input.GetKey(KeyCode.H)) {
                _dronePosition -= distance * _transformCameraAnchor.right;
            }
            
            if (UnityEngine.Input.GetKey(KeyCode.I)) {
                _dronePosition += distance * _transformCameraAnchor.up;
            }
            
            if (UnityEngine.Input.GetKey(KeyCode.Y)) {
                _dronePosition -= distance * _transformCameraAnchor.up;
            }
        }

        private static void CameraDefaultModeHandler() {
            // The new default mode applies right away only in person modes.
            if (CamerasModule.IsPersonMode) {
                CamerasModule.ChangeCurrentModeToDefault();
            }
        }
    }
}
