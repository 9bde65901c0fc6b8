/*
 * Swaps the avatar's animator controller for a configured one when the avatar is consumed. On
 * disable, it puts back the controller that was there before.
 */
using SelviVio.Core.Components;
using UnityEngine;

namespace SelviVio.Activities.Components.Activators
{
	public class AnimatorControllerActivator : CharacterAvatarConsumer
	{
		[SerializeField] private RuntimeAnimatorController _animatorController;
		private RuntimeAnimatorController _previousController;

		protected override void ConsumeCharacterAvatar()
		{
			ChangeController();
		}
		
		private void OnDisable()
		{
			RestoreControllerIfNeed();
		}

		private void ChangeController()
		{
			// Only the first controller seen is saved. Repeated consumes before a restore
			// therefore never store the replacement as the one to restore.
			if (_previousController == null)
			{
				_previousController = AvatarProvider.Animator.runtimeAnimatorController;	
			}
			
			AvatarProvider.Animator.runtimeAnimatorController = _animatorController;
		}

		private void RestoreControllerIfNeed()
		{
			if (_previousController != null)
			{
				AvatarProvider.Animator.runtimeAnimatorController = _previousController;
				_previousController = null;
			}
		}
	}
}
