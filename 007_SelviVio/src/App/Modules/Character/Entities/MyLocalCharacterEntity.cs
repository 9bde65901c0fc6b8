/*
 * Drives the player's own avatar. Mover requests (jump, start or stop moving, move to a point)
 * become rigidbody motion and animation states, and an optional NavMeshAgent is run on each
 * physics step. Animation changes requested mid-jump are stored in _characterStateAfterJump and
 * applied when the jump timer ends. Taking a seat writes the shared sit data, makes the rigidbody
 * kinematic, blocks spinning and sends the sit data to nearby rooms; freeing the seat reverses
 * these steps. FixedUpdate frees the seat once the state leaves SittingA, and the PhotonView group
 * follows area changes and the global network role.
 */
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Components.My;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using Photon.Pun;
using System.Collections.Generic;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using UnityEngine.AI;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Modules.Character.Entities
{
    public class MyLocalCharacterEntity : BaseLocalCharacterEntity
    {
        public SelfieFeature.IManager SelfieManager => _selfieFeature;

        /// <summary>
        /// The state restored when the jump animation ends; movement handlers overwrite it while a
        /// jump is in progress.
        /// </summary>
        private CharacterState _characterStateAfterJump;

        /// <summary>
        /// A squared distance, so the agent counts as arrived within 0.3 units of its destination.
        /// </summary>
        private const float MaxSqrDistanceToDestination = 0.09f;

        #region Unity events

        [SerializeField]
        private List<BaseFeature> _features;

        [SerializeField]
        private Mover _mover;

        [SerializeField]
        private NavMeshAgent _navMeshAgent;

        [SerializeField]
        private Rigidbody _rigidbody;

        [SerializeField]
        private SelfieFeature _selfieFeature;
        [SerializeField]
        private Watcher _watcher;

        #endregion

        #region Services

        private static InputConfig Config => ConfigModule.GetConfig<InputConfig>();

        #endregion
        
        #region Static members

        /// <summary>
        /// One static sit record for the local user, which TakeSeat and FreeSeat both edit and
        /// send.
        /// </summary>
        private static SitData CurrentSitData => UsersModel.CurrentSitData;
        
        #endregion

        public override void BindWith(PhotonView photonView)
        {
            base.BindWith(photonView);

            // Runs after the base bind so that PhotonView is already set when its group is
            // assigned.
            UpdatePhotonViewGroup();
        }

        public override void ApplyTeleported(Pose pose)
        {
            base.ApplyTeleported(pose);

            // A teleport resets the camera, forces Idle, turns off any agent-driven walk and asks
            // the mover to refresh its state.
            CamerasModule.ChangeCurrentModeToDefault();

            UpdateAnimation(CharacterState.Idle, CurrentActionState);
            DisableAgentIfEnabled();

            _mover.MarkAsNeedUpdateState();
        }

        public void OverrideThirdPersonPosition(Vector3 position)
        {
            _watcher.OverrideThirdPersonPosition(position);
        }

        public void RestoreThirdPersonPosition()
        {
            _watcher.RestoreThirdPersonPosition();
        }

        public void TakeSeat(Transform transformSitPosition)
        {
            // The pose is stored in the shared sit data before it is applied, so the record sent
            // at the end matches the applied pose.
            CurrentSitData.SitPose = (PoseSerializedData)transformSitPosition.GetPose();
            CurrentSitData.IsSit = true;

            // Kinematic while seated, so physics does not push the body off the seat.
            _rigidbody.isKinematic = true;
            DisableAgentIfEnabled();

            ApplyTakeSeat(CurrentSitData.SitPose);

            InputModule.ResetMoveSpeed();
            // Blocks character spinning while seated; FreeSeat removes the same blocker.
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);

            CommunicationSystem
                .SendSessionUser(CurrentSitData, VolatileLevel.NearbyRooms);
        }

        public void FreeSeat()
        {
            // Sets no animation here: FreeSeat is reached from FreeSeatIfNeed after the state has
            // already left SittingA.
            _rigidbody.isKinematic = false;
            CurrentSitData.IsSit = false;

            ApplyFreeSeat();

            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);

            CommunicationSystem
                .SendSessionUser(CurrentSitData, VolatileLevel.NearbyRooms);
        }

        public void ActivateFeature(FeatureKind featureKind)
        {
            ActivateDeactivateToggleFeature(featureKind, true);
        }

        public void DeactivateFeature(FeatureKind featureKind)
        {
            ActivateDeactivateToggleFeature(featureKind, false);
        }

        public void ToggleFeature(FeatureKind featureKind)
        {
            // The false passed here is ignored, because toggling flips the feature's current
            // active state.
            ActivateDeactivateToggleFeature(featureKind, false, true);
        }

        public void ActivateAnimatedReaction(int index)
        {
            ApplyAnimatedReaction(index);
        }

        public void CharacterActionState(CharacterActionState actionState)
        {
            // Keeps the body state and changes only the action layer of the animator.
            UpdateAnimation(CurrentState, actionState);
        }

        #region Unity events

        protected void Awake()
        {
            // Of these subscriptions, OnDestroy removes only the area handler.
            NavigationModule.OnAreaChanged += UpdatePhotonViewGroup;
            _mover.OnWantJump += WantJumpHandler;
            _mover.OnWantStartMoving += WantStartMovingHandler;
            _mover.OnWantStopMoving += WantStopMovingHandler;
            _mover.OnWantMoveTo += WantMoveToHandler;
        }

        protected void OnDestroy()
        {
            NavigationModule.OnAreaChanged -= UpdatePhotonViewGroup;
        }

        protected void FixedUpdate()
        {
            ProcessAgentIfEnabled();
            // The agent runs first, so a state change it makes is seen by the seat check in the
            // same step.
            FreeSeatIfNeed();
        }

        #endregion

        private void FreeSeatIfNeed()
        {
            // Any move away from SittingA, such as a jump or starting to walk, frees the seat on
            // the next physics step.
            if (SitTaken && CurrentState != CharacterState.SittingA)
            {
                FreeSeat();
            }
        }

        private void WantJumpHandler()
        {
            // A jump request is ignored while a jump is already playing.
            if(CurrentState != CharacterState.Jumping)
            {
                DisableAgentIfEnabled();
                Jump();
            }
        }

        private void WantStartMovingHandler()
        {
            DisableAgentIfEnabled();

            // Chooses running or walking from the input speed; mid-jump, this only replaces the
            // state restored after landing.
            UpdateAnimationNowOrAfterJump(InputModule.IsRunningMoveSpeed
                ? CharacterState.Running
                : CharacterState.Walking);
        }

        private void WantStopMovingHandler()
        {
            // Stop requests are ignored while sitting, so they cannot switch to Idle and trigger
            // freeing the seat.
            if (CurrentState != CharacterState.SittingA &&
                CurrentState != CharacterState.SittingB)
            {
                UpdateAnimationNowOrAfterJump(CharacterState.Idle);
            }
        }

        private void WantMoveToHandler(Vector3 position)
        {
            _rigidbody.MovePosition(position);
        }

        private void ApplyAnimatedReaction(int index)
        {
            if (CurrentState != CharacterState.Jumping &&
                CurrentState != CharacterState.Walking &&
                CurrentState != CharacterState.Running)
            {
                // The index is an offset from CustomStateA; for example, index 2 selects
                // CustomStateA + 2. Reactions are ignored while jumping, walking or running.
                var characterState = (CharacterState)((int)CharacterState.CustomStateA + index);

                UpdateAnimation(characterState, CurrentActionState);
            }
        }

        private void UpdatePhotonViewGroup()
        {
            if (PhotonView != null)
            {
                // Users with a global network role use group 0, and everyone else uses their
                // current area index as the group.
                var group = UsersModel.HasCurrentGlobalNetworkRole ? (byte)0 : (byte)NavigationModule.AreaIndex;
                PhotonView.Group = group;
            }
        }

        private void ActivateDeactivateToggleFeature(FeatureKind kind, bool state, bool toggleInstead = false)
        {
            // Uses the first feature of that kind; an unknown kind does nothing.
            var gameObject = _features.Find(f => f._kind == kind)?.gameObject;

            if (gameObject != null)
            {
                state = toggleInstead ? !gameObject.activeSelf : state;
                gameObject.ChangeStateIfNeed(state);
            }
        }

        private void Jump()
        {
            var rb = _rigidbody;
            var rbMass = rb.mass;

            var gravityVal = -Physics.gravity;
            // Impulse = mass × 0.55 × -gravity. Example: with mass 70 and gravity (0, -9.81, 0),
            // the impulse is about (0, 377.7, 0), an upward speed change of about 5.4 m/s whatever
            // the mass.
            var force = 0.55f * gravityVal;
            var resultForce = rbMass * force;

            rb.AddForce(resultForce, ForceMode.Impulse);
            // Jumping from a seat lands in Idle rather than SittingA, and the seat check then
            // frees the seat.
            _characterStateAfterJump = CurrentState == CharacterState.SittingA
                ? CharacterState.Idle : CurrentState;

            UpdateAnimation(CharacterState.Jumping, CurrentActionState);
            // After 1.1 seconds the field is applied, including any value the movement handlers
            // wrote during the jump.
            CoroutinesUtil.CallAfter(1.1f, this, () => UpdateAnimation(_characterStateAfterJump, CurrentActionState));
        }

        private void UpdateAnimationNowOrAfterJump(CharacterState state)
        {
            if (CurrentState != CharacterState.Jumping)
            {
                UpdateAnimation(state, CurrentActionState);
            }
            else
            {
                _characterStateAfterJump = state;
            }
        }

        #region Navigation agent

        private void ProcessAgentIfEnabled()
        {
            if (_navMeshAgent.enabled)
            {
                ProcessAgentSpeed();
                DisableAgentIfDestinationReached();
            }
            else
            {
                // Without the agent, an ongoing walk or run is kept in line with the current input
                // speed.
                ProcessMoveSpeedIfNeed();
            }
        }

        private void ProcessAgentSpeed()
        {
            var speed = InputModule.IsSpeedBoost ? Config._boostedSpeed : Config._moveSpeed;
            // Any speed at or above the configured minimum running speed counts as Running.
            var movementState = speed >= Config._minRunningSpeed ?
                CharacterState.Running : CharacterState.Walking;

            _navMeshAgent.speed = speed;

            ChangeStateIfNeed(movementState);
        }

        private void ProcessMoveSpeedIfNeed()
        {
            if (CurrentState == CharacterState.Walking ||
                CurrentState == CharacterState.Running)
            {
                var characterState = InputModule.IsRunningMoveSpeed ?
                    CharacterState.Running : CharacterState.Walking;

                ChangeStateIfNeed(characterState);
            }
        }

        private void ChangeStateIfNeed(CharacterState characterState)
        {
            // Skips animator writes when the state is unchanged.
            if (CurrentState != characterState)
            {
                UpdateAnimation(characterState, CurrentActionState);
            }
        }

        private void DisableAgentIfDestinationReached()
        {
            var distance = _navMeshAgent.destination - _transformCharacter.position;

            // Arriving turns the agent off, and DisableAgent switches the animation to Idle.
            if (distance.sqrMagnitude <= MaxSqrDistanceToDestination)
            {
                DisableAgent();
            }
        }

        private void DisableAgentIfEnabled()
        {
            if (_navMeshAgent.enabled)
            {
                DisableAgent();
            }
        }

        private void DisableAgent()
        {
            _navMeshAgent.enabled = false;
            UpdateAnimation(CharacterState.Idle, CurrentActionState);
        }

        #endregion
    }

}
