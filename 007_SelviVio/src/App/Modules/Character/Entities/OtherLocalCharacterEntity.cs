/*
 * Represents another user's avatar and switches between local fake movement, driven by FakeMover,
 * and networked pose and animation. The photon observers apply network pose and animation only
 * while the fake mover is not busy. Interest, meaning a global network role or the same room in a
 * nearby area, turns the collider on or off. It also decides whether to hand over from fake to
 * networked motion, to pause, or to keep fake-moving through that user's rooms. While fake-moving
 * and not seated, the animation follows the fake mover's speed instead of the requested state.
 */
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character.Components.Other;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using System;
using System.Linq;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Entities
{
    public class OtherLocalCharacterEntity : BaseLocalCharacterEntity
    {
        #region Unity events

        [SerializeField]
        private Collider _collider;

        [SerializeField]
        private FakeMover _fakeMover;

        #endregion

        public void HandleSit(SitData data)
        {
            // Sitting takes priority: the seated pose is applied and fake movement is paused.
            if (data.IsSit)
            {
                ApplyTakeSeat(data.SitPose);

                _fakeMover.PauseMoving();
            }
            else if (SitTaken)
            {
                ApplyFreeSeat();
                UpdateAnimation(CharacterState.Idle, CharacterActionState.None);
            }
        }

        public void UpdateInterestRelated()
        {
            UpdateInterestRelatedImpl();
        }

        #region Unity events

        protected void Awake()
        {
            // Network pose and animation are applied only while no fake movement is running.
            _characterPhotonObserver.SetCanApplyPoseCondition(IsNotFakeMovingNow);
            _characterPhotonObserver.OnReceivingWasStarted += ObserverReceivingWasStartedHandler;

            _animationPhotonObserver.SetCanApplyAnimationCondition(IsNotFakeMovingNow);

            _fakeMover.OnMovingFinish += FakeMovingFinishHandler;
            _fakeMover.OnSpeedChanged += UpdateFakeAnimationIfNeed;
        }

        protected void Start()
        {
            var sitData = UsersModel
                .GetSit(UserId);
            var roomAreaData = UsersModel
                .GetRoomAreaData(UserId);

            // On start, the avatar either sits or starts fake-moving in the user's current room
            // and area.
            if (sitData.IsSit)
            {
                HandleSit(sitData);
            }
            else
            {
                _fakeMover.StartWith(GetPlayerRooms(roomAreaData), roomAreaData.RoomId, roomAreaData.AreaIndex);
            }
        }

        protected void OnDestroy()
        {
            _characterPhotonObserver.OnReceivingWasStarted -= ObserverReceivingWasStartedHandler;
            _fakeMover.OnMovingFinish -= FakeMovingFinishHandler;
            _fakeMover.OnSpeedChanged -= UpdateFakeAnimationIfNeed;
        }

        #endregion

        protected override void UpdateAnimation(CharacterState state, CharacterActionState actionState)
        {
            // While fake-moving and not seated, the requested state is replaced by the speed-based
            // state. ApplyTakeSeat sets SitTaken first, so the seated animation always reaches the
            // base class.
            if (_fakeMover.IsBusy && !SitTaken)
            {
                UpdateFakeAnimationIfNeed();
            }
            else
            {
                base.UpdateAnimation(state, actionState);
            }
        }

        private static RoomsData GetPlayerRooms(RoomAreaData data)
        {
            return NavigationModule.GetRooms(data.RoomId);
        }

        private void ObserverReceivingWasStartedHandler()
        {
            UpdateInterestRelatedImpl();
        }

        private void FakeMovingFinishHandler()
        {
            UpdateInterestRelatedImpl();
        }

        private bool IsNotFakeMovingNow()
        {
            return !_fakeMover.IsBusy;
        }

        private void UpdateInterestRelatedImpl()
        {
            var isInInterest = IsInInterest();
            _collider.enabled = isInInterest;
            
            StartOrStopFakeMoving(isInInterest);
        }

        private void StartOrStopFakeMoving(bool isInInterest)
        {
            // Three interest cases: a finished handover stops the fake mover; network data already
            // received starts a handover, otherwise movement pauses. Out of interest and not
            // seated, the avatar keeps fake-moving.
            if (isInInterest && _fakeMover.WasTransitionFromFake)
            {
                StopFakeMoving();
            }
            else if (isInInterest)
            {
                if (_characterPhotonObserver.WasReceivingStarted)
                {
                    // Passed as delegates, so the handover reads the latest network position and
                    // rotation each time they are used.
                    _fakeMover.TransitFromFake(() => _characterPhotonObserver.NetworkPosition, () => _characterPhotonObserver.NetworkRotation);
                }
                else
                {
                    _fakeMover.PauseMoving();
                }
            }
            else if (!SitTaken)
            {
                var roomAreaData = UsersModel
                    .GetRoomAreaData(UserId);
                _fakeMover.MoveToOrPause(GetPlayerRooms(roomAreaData), roomAreaData.RoomId, roomAreaData.AreaIndex);
            }
        }

        private void StopFakeMoving()
        {
            _fakeMover.enabled = false;
        }

        private void UpdateFakeAnimationIfNeed()
        {
            if (!SitTaken)
            {
                // Example: a speed of 2.5 gives Walking, 4 or more gives Running, and 0 gives
                // Idle.
                var state = _fakeMover.LastSpeed >= 4f
                    ? CharacterState.Running
                    : (_fakeMover.LastSpeed > 0 ? CharacterState.Walking : CharacterState.Idle);

                base.UpdateAnimation(state, CharacterActionState.None);
            }
        }

        private bool IsInInterest()
        {
            if (UsersModel.HasGlobalNetworkRole(UserId))
            {
                return true;
            }
            else
            {
                var roomAreaData = UsersModel
                    .GetRoomAreaData(UserId);
                var roomId = roomAreaData.RoomId;
                var areaIndex = roomAreaData.AreaIndex;
                // In interest only when the user is in the same room and their area is in the
                // nearby-area list.
                return roomId == NavigationModule.RoomId && NavigationModule.NearbyAreas.Contains(areaIndex);
            }
        }
    }
}
