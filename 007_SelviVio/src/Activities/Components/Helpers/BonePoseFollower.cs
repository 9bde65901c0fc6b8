/*
 * Copies the pose of an avatar bone onto a target transform each late update. When an avatar is
 * consumed, bones are tried in _bonesPriorities order and the first one the animator returns is
 * kept. Late updates copy only while a bone was found.
 */
using SelviVio.Core.Components;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Components.Helpers
{
	public class BonePoseFollower : CharacterAvatarConsumer, ILateUpdateLooped
	{
		[SerializeField] private HumanBodyBones[] _bonesPriorities = { HumanBodyBones.RightHand };
		[SerializeField] private Transform _transformTarget;
		[SerializeField] private bool _copyOnlyPosition = true;
		[SerializeField] private Vector3 _offset = Vector3.zero;

		private Transform _transformBone;
		private bool _wasBoneFound;
		
		protected override void Awake()
		{
			base.Awake();
			// Falls back to this object's own transform when no target is assigned.
			_transformTarget = _transformTarget == null ? transform : _transformTarget;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			PlayerLoopModule.Add(this);
		}

		protected override void ConsumeCharacterAvatar()
		{
			_wasBoneFound = false;

			// The loop stops at the first non-null bone. For example, with {Head, RightHand},
			// RightHand is used only if the animator has no Head transform.
			for (var i = 0; i < _bonesPriorities.Length && !_wasBoneFound; i++)
			{
				_transformBone = AvatarProvider.Animator.GetBoneTransform(_bonesPriorities[i]);
				_wasBoneFound = _transformBone != null;
			}
		}

		void ILateUpdateLooped.ProcessLateUpdate()
		{
			if(_wasBoneFound)
				PoseUtil.CopyPose(_transformTarget, _transformBone, _copyOnlyPosition, _offset);
		}

		private void OnDisable()
		{
			PlayerLoopModule.Remove(this);
			// Clearing the bone means nothing is copied until the next consume finds one again.
			ResetBone();
		}
		
		private void ResetBone()
		{
			_wasBoneFound = false;
			_transformBone = null;
		}
	}
}
