/*
 * Shows, for each subgroup, the one renderer set that matches its distance band from the main
 * camera, using a single CullingGroup with one bounding sphere per subgroup. Awake must run before
 * Start because it creates the group. Start applies data overrides, targets the main camera, sets
 * the distance bands and builds the spheres. Groups that are not static join the player loop, so
 * their spheres follow the transform in each late update; static groups keep the positions
 * computed at Start.
 */
using System;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.RenderingLib.Modules.Lod.Model.Data;
using PrinoNo.RenderingLib.Modules.Lod.Model.Utils;

namespace PrinoNo.RenderingLib.Modules.Lod.Components
{
	public class DistanceLodGroup : UnityEngine.MonoBehaviour, ILateUpdateLooped
	{
		[UnityEngine.SerializeField] private DistanceLodData _data = new();

		private UnityEngine.BoundingSphere[] _boundingSpheres = Array.Empty<UnityEngine.BoundingSphere>();
		/// <summary>
		/// Holds the last band reported for each subgroup, which is replayed when force-off is
		/// switched.
		/// </summary>
		private int[]                        _activeLod       = Array.Empty<int>();

		private UnityEngine.Transform  _ownTransform;
		private UnityEngine.CullingGroup _cullingGroup;
		private bool                   _forceRenderingOff;
		private bool                   _wasEnabled;

		public void SetData(DistanceLodData data)
		{
			_data = data;
		}

		public DistanceLodData GetData()
		{
			return _data;
		}

		public void ChangeForceRenderingOff(bool value)
		{
			_forceRenderingOff = value;
			// While not enabled, the flag is only stored, and OnEnable applies it to the culling
			// group.
			if (!_wasEnabled) return;

			// Disabling the culling group stops band events while rendering is forced off.
			// ApplyActiveLod then either hides every renderer or restores each subgroup's last
			// reported band.
			_cullingGroup.enabled = !_forceRenderingOff;
			ApplyActiveLod();
		}

		void ILateUpdateLooped.ProcessLateUpdate()
		{
			UpdatePositions();
		}

		private void Awake()
		{
			_cullingGroup          = new UnityEngine.CullingGroup();
			_cullingGroup.onStateChanged = CullingGroupHandler;
			_ownTransform          = transform;
		}

		private void Start()
		{
			InitData();
			InitCamera();
			InitBoundingDistances();
			InitBoundingSpheres();
			
			UpdatePositions();
		}

		private void OnEnable()
		{
			_wasEnabled = true;
			_cullingGroup.enabled = !_forceRenderingOff;
			
			// Static groups skip the player loop, so their sphere positions never change after
			// Start.
			if (_data._isStatic) return;
			
			PlayerLoopModule.Add(this);
		}

		private void OnDisable()
		{
			if (!_wasEnabled) return;

			_wasEnabled = false;
			_cullingGroup.enabled = false;

			if (_data._isStatic) return;
			
			PlayerLoopModule.Remove(this);
		}

		private void OnDestroy()
		{
			_cullingGroup?.Dispose();
		}

		private void InitData()
		{
			DistanceLodUtil.ApplyOverrides(_data);
			
			// Array.Resize keeps existing entries and zero-fills new ones, so each subgroup counts
			// as band 0 until the culling group reports otherwise.
			Array.Resize(ref _activeLod, _data._subgroups.Count);
		}

		private void InitCamera()
		{
			var cameraData = CamerasModule.GetCameraData(CameraKind.Main);
			// If the cameras module has no main camera data, Camera.main is used instead.
			var cameraRoot = cameraData != null ? cameraData._camera : UnityEngine.Camera.main;
			var cameraTransform = cameraData != null ? cameraData._transform : cameraRoot.transform;

			_cullingGroup.targetCamera = cameraRoot;
			_cullingGroup.SetDistanceReferencePoint(cameraTransform);
		}

		private void InitBoundingDistances()
		{
			// With distances {10, 30}, a sphere within 10 units is in band 0, one between 10 and
			// 30 is in band 1, and one beyond 30 is in band 2.
			_cullingGroup.SetBoundingDistances(_data._distances);
		}

		private void InitBoundingSpheres()
		{
			var count = _data._subgroups.Count;

			Array.Resize(ref _boundingSpheres, count);

			// The culling group keeps this array, so position writes into _boundingSpheres reach
			// it without another call.
			_cullingGroup.SetBoundingSpheres(_boundingSpheres);
			_cullingGroup.SetBoundingSphereCount(count);

			for (var i = 0; i < count; i++)
			{
				_boundingSpheres[i].radius = _data._subgroups[i]._radius;
			}
		}

		private void UpdatePositions()
		{
			// The spheres made at Start: a group enabled during a frame joins its late update before its Start.
			var count = _boundingSpheres.Length;
			for (var i = 0; i < count; i++)
			{
				_boundingSpheres[i].position = _ownTransform.TransformPoint(_data._subgroups[i]._localPosition);
			}
		}

		private void CullingGroupHandler(UnityEngine.CullingGroupEvent evt)
		{
			// currentDistance is the band index, and it is used directly as the detail level.
			ChangeActiveLod(evt.index, evt.currentDistance);
		}

		private void ChangeActiveLod(int groupIndex, int lod)
		{
			var subgroup = _data._subgroups[groupIndex];
			_activeLod[groupIndex] = lod;

			ApplyActiveLod(subgroup, lod);
		}

		private void ApplyActiveLod()
		{
			for (var i = 0; i < _data._subgroups.Count; i++)
			{
				// When _activeLod is shorter than the subgroup list, for example after SetData
				// replaced the data, band 0 is used.
				ApplyActiveLod(_data._subgroups[i], i < _activeLod.Length ? _activeLod[i] : 0);
			}
		}

		private void ApplyActiveLod(DistanceLodData.Subgroup subgroup, int lod)
		{
			for (var i = 0; i < subgroup._indexedRenderers.Length; i++)
			{
				var renderers = subgroup._indexedRenderers[i]?._renderers;
				if (renderers == null) continue;

				foreach (var renderer in renderers)
				{
					// For lod 1 with three renderer sets, only set 1 stays visible. A band past
					// the last set, such as band 3, hides all three.
					renderer.forceRenderingOff = _forceRenderingOff || lod != i;
				}
			}
		}
	}
}
