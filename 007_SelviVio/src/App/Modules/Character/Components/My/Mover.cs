/*
 * Turns input into movement requests for the local character and leaves the actual moving to
 * subscribers. Each fixed step it reads forward and right speeds from the input module, projects
 * them onto the character's axes and raises a target position, plus start and stop events when the
 * moving state changes. Jump requests arrive as input events and are held until the next fixed
 * step. When input is not in HUD or middle UI mode, movement is reported as stopped and no jump is
 * raised.
 */
using System;
using SelviVio.Libs.InputLib.Modules.Input;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.App.Modules.Character.Components.My
{
    public class Mover : MonoBehaviour
    {
        public event Action OnWantJump = () => {};
        public event Action OnWantStartMoving = () => {};
        public event Action OnWantStopMoving = () => {};
        public event Action<Vector3> OnWantMoveTo = (Vector3 position) => {};

        [SerializeField]
        private UnityEngine.Transform _transformCharacter;
        
        private bool _isMoving;
        /// <summary>
        /// Set by the input handler and consumed in FixedUpdate, so a jump pressed between fixed
        /// steps is raised once.
        /// </summary>
        private bool _wasJump;
        private bool _needUpdateState;
        
        private static bool CanMoveOrJump => InputModule.IsHudOrMiddleUiMode;

        public void MarkAsNeedUpdateState()
        {
            _needUpdateState = true;
        }
        
        private void OnEnable()
        {
            InputModule.OnWantJump += WantJumpHandler;
        }

        private void OnDisable()
        {
            InputModule.OnWantJump -= WantJumpHandler;
        }

        private void FixedUpdate()
        {
            if(CanMoveOrJump)
            {
                ProcessJumping();
                ProcessMoving();
            }
            else
            {
                ProcessMovingState(false);
            }
        }

        private void WantJumpHandler()
        {
            // Stores false when input is blocked, which also cancels a jump that was held but not
            // yet processed.
            _wasJump = CanMoveOrJump;
        }

        private void ProcessJumping()
        {
            if (_wasJump)
            {
                _wasJump = false;
                OnWantJump();
            }    
        }
        
        private void ProcessMoving()
        {

            var position = _transformCharacter.position;
            // Example: forward speed 2, right speed 0 and a fixed step of 0.02 give a 0.04-unit
            // step along the character's forward.
            var direction = (InputModule.MoveSpeedForward * Time.fixedDeltaTime * _transformCharacter.forward ) + (
                InputModule
                    .MoveSpeedRight *
                Time.fixedDeltaTime * _transformCharacter.right);
            bool isMoving = direction.sqrMagnitude > 0;
            
            ProcessMovingState(isMoving);
            ProcessMoveTo(isMoving, position, direction);
        }
        
        private void ProcessMovingState(bool isMoving)
        {
            // While input is blocked this is called with false every step, but an event fires only
            // on a transition or after MarkAsNeedUpdateState.
            if (isMoving != _isMoving || _needUpdateState)
            {
                if (isMoving)
                {
                    OnWantStartMoving();
                }
                else
                {
                    OnWantStopMoving();
                }

                _isMoving = isMoving;
                _needUpdateState = false;
            }
        }
        
        private void ProcessMoveTo(bool isMoving, Vector3 position, Vector3 deltaPosition)
        {
            if (isMoving)
            {
                OnWantMoveTo(position + deltaPosition);
            }
        }
    }
}
