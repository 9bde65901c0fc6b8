/*
 * Mirrors two Animator integer parameters, the player state and the action state, over a Photon
 * stream. The sender writes both, and receivers read them back and apply them when an animator
 * exists and the optional condition allows.
 */
using System;
using SelviVio.App.Constants;
using SelviVio.Core.Services.Network.Components;
using Photon.Pun;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common {
    public class AnimationPhotonObserver : BasePhotonObserver {
        [SerializeField] public Animator _animator;

        private Func<bool> _funcCanApplyAnimation;

        public void SetCanApplyAnimationCondition(Func<bool> condition) {
            _funcCanApplyAnimation = condition;
        }

        protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info) {
            // -1 is sent in place of each value when no Animator is assigned.
            var stateId = _animator != null ? _animator.GetInteger(AnimationParameters.PlayerStateId) : -1;
            var actionId = _animator != null ? _animator.GetInteger(AnimationParameters.ActionStateId) : -1;
            
            stream.SendNext(stateId);
            stream.SendNext(actionId);
        }

        protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info) {
            // Both values are read in send order even when they are not applied, keeping the
            // stream aligned.
            var stateId = (int)stream.ReceiveNext();
            var actionId = (int)stream.ReceiveNext();
            
            if (_animator != null && (_funcCanApplyAnimation == null || _funcCanApplyAnimation())) {
                _animator.SetInteger(AnimationParameters.PlayerStateId, stateId);
                _animator.SetInteger(AnimationParameters.ActionStateId, actionId);
            }
        }

        protected override void ProcessFrame() {
        }
    }
}
