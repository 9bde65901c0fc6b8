/*
 * Syncs a character transform over Photon. The sender writes position and rotation, and receivers
 * store them as NetworkPosition and NetworkRotation along with the gap from the current pose.
 * Every frame a remote copy moves toward them, if the optional condition allows, closing that gap
 * over about _smoothingTime seconds. OnReceivingWasStarted fires on the first received update and
 * again only after ResetReceivingStarted.
 */
using System;
using SelviVio.App.Constants;
using SelviVio.Core.Services.Network.Components;
using Photon.Pun;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common {
    public class CharacterPhotonObserver : BasePhotonObserver {
        [SerializeField] private Transform _transformCharacter;
        [SerializeField] private float _smoothingTime = 0.2f;

        private Func<bool> _funcCanApplyPose;

        private float _distanceCharacter;
        private float _angleCharacter;

        public event Action OnReceivingWasStarted = () => {
        };

        public Vector3 NetworkPosition { get; private set; } = Vector3.zero;
        public Quaternion NetworkRotation { get; private set; } = Quaternion.identity;
        public bool WasReceivingStarted { get; private set; }

        public void ResetReceivingStarted() {
            WasReceivingStarted = false;
        }
        
        public void SetCanApplyPoseCondition(Func<bool> condition) {
            _funcCanApplyPose = condition;
        }

        protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info) {
            stream.SendNext(_transformCharacter.position);
            stream.SendNext(_transformCharacter.rotation);
        }

        protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info) {
            // Must be read in the same order ProcessSend writes them: position, then rotation.
            NetworkPosition = (Vector3)stream.ReceiveNext();
            NetworkRotation = (Quaternion)stream.ReceiveNext();
            
            // The gap is captured once per received update and sets the per-frame step until the
            // next one arrives.
            _distanceCharacter = Vector3.Distance(_transformCharacter.position, NetworkPosition);
            _angleCharacter = Quaternion.Angle(_transformCharacter.rotation, NetworkRotation);
            
            HandleReceivingStarted();
        }

        protected override void ProcessFrame() {
            if (IsPhotonViewBind && !IsMine) { // is remote
                // Example: a 1-unit gap with smoothing 0.2 and deltaTime 0.02 gives ratio 0.1, so
                // the copy moves 0.1 units per frame and arrives in about ten frames. MoveTowards
                // never overshoots the target.
                var ratio = Time.deltaTime / _smoothingTime;
                if (_funcCanApplyPose == null || _funcCanApplyPose()) {
                    _transformCharacter.position = Vector3.MoveTowards(_transformCharacter.position, NetworkPosition, _distanceCharacter * ratio);
                    _transformCharacter.rotation = Quaternion.RotateTowards(_transformCharacter.rotation, NetworkRotation, _angleCharacter * ratio);
                }
            }
        }
        
        private void HandleReceivingStarted() {
            if (!WasReceivingStarted) {
                WasReceivingStarted = true;
                OnReceivingWasStarted();
            }
        }
    }
}
