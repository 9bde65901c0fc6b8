/*
 * Debug controller that moves and rotates a target transform from keyboard input and registers
 * that target as the Main camera's anchor, so CamerasModule snaps the main camera to it every
 * frame. Tab toggles movement on and off. Arrow keys rotate around world axes, WASD and QE
 * translate along world axes, and T jumps to a random point inside a sphere. At most one rotation
 * key and one movement key act per frame, picked by the fixed order of the if-else chains.
 */
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using UnityEngine;

namespace PrinoNo.AssFramework.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/MovingHelper")]
    public class MovingHelper : MonoBehaviour
    {
        [SerializeField] private float _rotationSpeed = 120f;
        [SerializeField] private float _movingSpeed = 2f;
        [SerializeField] private bool _isMovingActive = true;
        /// <summary>
        /// With the defaults, teleports land within 100 units of (0, 0, 200).
        /// </summary>
        [SerializeField] private Vector3 _teleportCenter = Vector3.forward * 200;
        [SerializeField] private float _teleportRadius = 100;

        [SerializeField] private KeyCode _keyCodeRotateUp = KeyCode.UpArrow;
        [SerializeField] private KeyCode _keyCodeRotateDown = KeyCode.DownArrow;
        [SerializeField] private KeyCode _keyCodeRotateRight = KeyCode.RightArrow;
        [SerializeField] private KeyCode _keyCodeRotateLeft = KeyCode.LeftArrow;

        [SerializeField] private KeyCode _keyCodeMoveRight = KeyCode.D;
        [SerializeField] private KeyCode _keyCodeMoveLeft = KeyCode.A;
        [SerializeField] private KeyCode _keyCodeMoveForward = KeyCode.W;
        [SerializeField] private KeyCode _keyCodeMoveUp = KeyCode.E;
        [SerializeField] private KeyCode _keyCodeMoveDown = KeyCode.Q;
        [SerializeField] private KeyCode _keyCodeMoveBack = KeyCode.S;

        [SerializeField] private KeyCode _keyCodeTeleport = KeyCode.T;
        [SerializeField] private KeyCode _keyCodeActivateDeactivate = KeyCode.Tab;

        /// <summary>
        /// When set, the component disables itself outside the editor.
        /// </summary>
        [SerializeField] private bool _workOnlyInEditor;
        [SerializeField] private Transform _transformTarget;


        private void Awake()
        {
            // The target defaults to this object's own transform.
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
            // Disabling only stops LateUpdate here; the anchor below is still registered, so the
            // main camera still follows the target.
            enabled = Application.isEditor || !_workOnlyInEditor;
            
            CamerasModule.SetCameraAnchor(CameraKind.Main, _transformTarget);
        }

        private void LateUpdate()
        {
            // The toggle is read first, so a Tab press takes effect in the same frame.
            ProcessActivationDeactivation();
            ProcessMovingIfNeed();
        }

        private void ProcessMovingIfNeed()
        {
            if (_isMovingActive)
            {
                ProcessRotation();
                ProcessMoving();
            }
        }

        private void ProcessActivationDeactivation()
        {
            if (Input.GetKeyDown(_keyCodeActivateDeactivate))
            {
                _isMovingActive = !_isMovingActive;
            }
        }

        private void ProcessRotation()
        {
            if (Input.GetKey(_keyCodeRotateLeft))
            {
                // The speed is in degrees per second: 120 at 60 fps gives 2 degrees per frame,
                // turning around the world Y axis.
                _transformTarget.Rotate(0, -_rotationSpeed * Time.deltaTime, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeRotateRight))
            {
                _transformTarget.Rotate(0, _rotationSpeed * Time.deltaTime, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeRotateDown))
            {
                // Pitch turns around the world X axis, not the target's local one, so it does not
                // follow the current heading.
                _transformTarget.Rotate(_rotationSpeed * Time.deltaTime, 0, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeRotateUp))
            {
                _transformTarget.Rotate(-_rotationSpeed * Time.deltaTime, 0, 0, Space.World);
            }
        }

        private void ProcessMoving()
        {
            if (Input.GetKey(_keyCodeMoveForward))
            {
                // Movement is along world Z, not the facing direction, at 2 units per second by
                // default.
                _transformTarget.Translate(0, 0, _movingSpeed * Time.deltaTime, Space.World);
            }
            else if (Input.GetKey(_keyCodeMoveBack))
            {
                _transformTarget.Translate(0, 0, -_movingSpeed * Time.deltaTime, Space.World);
            }
            else if (Input.GetKey(_keyCodeMoveLeft))
            {
                _transformTarget.Translate(-_movingSpeed * Time.deltaTime, 0, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeMoveRight))
            {
                _transformTarget.Translate(_movingSpeed * Time.deltaTime, 0, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeMoveUp))
            {
                _transformTarget.Translate(0, _movingSpeed * Time.deltaTime, 0, Space.World);
            }
            else if (Input.GetKey(_keyCodeMoveDown))
            {
                _transformTarget.Translate(0, -_movingSpeed * Time.deltaTime, 0, Space.World);
            }
            else if (Input.GetKeyDown(_keyCodeTeleport))
            {
                // insideUnitSphere scaled by the radius gives a point anywhere within that sphere,
                // not just on its surface.
                _transformTarget.position = _teleportCenter + Random.insideUnitSphere * _teleportRadius;
            }
        }
    }
}
