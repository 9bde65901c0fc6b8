/*
 * Copies the pose of the chosen camera kind onto a target transform whenever the cameras module
 * reports a pose update. It is driven by that event instead of a per-frame loop.
 */
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Components.Helpers
{
	public class CameraPoseFollower : MonoBehaviour
	{
		[SerializeField] private CameraKind _cameraKind;
		[SerializeField] private Transform _transformTarget;
		[SerializeField] private bool _copyOnlyPosition = true;
		[SerializeField] private Vector3 _offset = Vector3.zero;

		private void Awake()
		{
			// Falls back to this object's own transform when no target is assigned.
			_transformTarget = _transformTarget == null ? transform : _transformTarget;
		}

		private void OnEnable()
		{
			CamerasModule.OnCameraPoseUpdated += CameraPoseHandler;
		}

		private void OnDisable()
		{
			CamerasModule.OnCameraPoseUpdated -= CameraPoseHandler;
		}
		
		private void CameraPoseHandler(CameraData cameraData)
		{
			// Updates for other camera kinds also arrive here and are ignored.
			if (cameraData._cameraKind == _cameraKind)
				PoseUtil.CopyPose(_transformTarget, cameraData._transform, _copyOnlyPosition, _offset);
		}
	}
}
