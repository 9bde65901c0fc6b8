/*
 * Turns a target transform to follow the rig camera's direction each late update, but only while
 * the target is within _maxDistance of the camera. The camera transform is fetched on enable. The
 * direction used is either camera-to-target or the camera's forward vector.
 */
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Components.Helpers
{
	public class CameraDirectionFollower : MonoBehaviour, ILateUpdateLooped
    {
        [SerializeField] private Transform  _transformTarget;
        [SerializeField] private float      _maxDistance = 30;
        [SerializeField] private float      _multiplierY;
        [SerializeField] private bool       _usePositionsDirection = true;
        [SerializeField] private bool       _useReverse = true;
        
        void ILateUpdateLooped.ProcessLateUpdate()
        {
            var direction  = _transformTarget.position - TransformCamera.position;
            var followDirection = _usePositionsDirection ? direction : TransformCamera.forward;
            // Distance is always measured between positions, even when followDirection uses the
            // camera forward.
            var distanceSqr = direction.sqrMagnitude;
            // Squared values avoid a square root; for example, _maxDistance 30 allows sqrMagnitude
            // up to 900.
            var canFollow = distanceSqr <= _maxDistance * _maxDistance;
            
            if (canFollow)
                PoseUtil.SetDirection(_transformTarget, followDirection, _useReverse, _multiplierY);
        }

        private Transform TransformCamera { get; set; }

        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
        }

        private void OnEnable()
        {
            // Fetched on each enable, so the rig camera current at that moment is the one
            // followed.
            TransformCamera = CamerasModule.GetCameraData(CameraKind.Rig)._transform;
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
	}
}
