/*
 * Animates a character without live network motion. It places the character at a random spot in a
 * room area, then moves it to new random spots in timed phases: it turns toward the target during
 * spin-up, moves over the middle span, and turns to a randomized final heading during spin-down.
 * TransitFromFake uses the same phases but reads the target from network callbacks every late
 * update. Player loop registration follows the enabled state, and StartMoving enables the
 * component.
 */
using System;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Utils.UnityBased;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace SelviVio.App.Modules.Character.Components.Other
{
    public class FakeMover : UnityEngine.MonoBehaviour, ILateUpdateLooped
    {
        [UnityEngine.SerializeField]
        private UnityEngine.Transform _transformCharacter;

        public event Action OnMovingFinish = () => {};
        public event Action OnSpeedChanged = () => {};

        /// <summary>
        /// Used both as the randomness for picking positions and as extra seconds added to each
        /// move's duration.
        /// </summary>
        private const float PositionRandomness = 0.6f;
        private const float RotationRandomness = 60f;
        private const float SpinUpTime = 0.3f;
        private const float SpinDownTime = 0.3f;
        
        private float _startTime;
        private float _currentMovingDuration;
        private UnityEngine.Vector3 _targetPosition;
        private UnityEngine.Quaternion _targetRotation;
        private Func<UnityEngine.Vector3> _getNetworkPositionMethod;
        private Func<UnityEngine.Quaternion> _getNetworkRotationMethod;
        private bool _isMovingPaused;
        private RoomsData _lastRooms;
        private int _lastAreaIndex;

        public bool IsBusy => enabled;
        public float LastSpeed { get; private set; }
        public bool WasTransitionFromFake { get; private set; }
        
        public void StartWith(RoomsData rooms, int roomId, int areaIndex)
        {
            _transformCharacter.position = NavigationModule.GetRandomPosition(rooms, roomId, areaIndex, PositionRandomness);
            _transformCharacter.rotation = RandomUtil.GetRandomRotationY();
        }
        
        public void MoveToOrPause(RoomsData rooms, int roomId, int areaIndex)
        {
            // The same rooms object, compared by reference, with the same area index pauses
            // instead of picking a new target; the room id is not compared.
            if (ReferenceEquals(_lastRooms, rooms) && _lastAreaIndex == areaIndex)
            {
                PauseMoving();
                return;
            }

            _lastRooms = rooms;
            _lastAreaIndex = areaIndex;
            _isMovingPaused = false;
            _targetPosition = NavigationModule.GetRandomPosition(rooms, roomId, areaIndex, PositionRandomness);
            _targetRotation = GetRotation(_targetPosition - _transformCharacter.position);
            // Adds a random yaw of up to plus or minus 60 degrees around world up to the heading
            // toward the target.
            _targetRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.up * RandomUtil.GetRandomPlusMinus(RotationRandomness)) * _targetRotation;
            
            StartMoving(false);
        }

        public void TransitFromFake(Func<UnityEngine.Vector3> getNetworkPositionMethod, Func<UnityEngine.Quaternion> getNetworkRotationMethod)
        {
            _isMovingPaused = false;
            _getNetworkPositionMethod = getNetworkPositionMethod;
            _getNetworkRotationMethod = getNetworkRotationMethod;

            StartMoving(true);
        }
        
        public void PauseMoving()
        {
            _isMovingPaused = true;
            
            ChangeSpeedIfNeed(0);
        }

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            if (_isMovingPaused)
            {
                return;
            }

            float timePassed = Time.time - _startTime;

            // After a transition the targets follow the network callbacks each frame; otherwise
            // the stored values are kept.
            _targetPosition = WasTransitionFromFake ? _getNetworkPositionMethod() : _targetPosition;
            _targetRotation = WasTransitionFromFake ? _getNetworkRotationMethod() : _targetRotation;

            // Once the duration has elapsed, the transform snaps to the target, and OnMovingFinish
            // is raised on this update and each later one until moving is paused or restarted.
            if (timePassed >= _currentMovingDuration)
            {
                _transformCharacter.position = _targetPosition;
                _transformCharacter.rotation = _targetRotation;
                
                StopMoving();
            }
            else if (timePassed < SpinUpTime)
            {
                // The time left shrinks, so Rotate turns a growing share of the remaining angle
                // and reaches the heading as spin-up ends.
                float timeLeft = SpinUpTime - timePassed;
                UnityEngine.Vector3 deltaPosition = _targetPosition - _transformCharacter.position;

                if (deltaPosition.sqrMagnitude > 0)
                {
                    Rotate(GetRotation(deltaPosition), timeLeft);
                }
            }
            else if (timePassed < _currentMovingDuration - SpinDownTime)
            {
                // Move aims to arrive as spin-down begins, recomputing speed each frame from the
                // remaining distance and the remaining time.
                float timeLeft = _currentMovingDuration - SpinDownTime - timePassed;
                
                Move(_targetPosition, timeLeft);
            }
            else
            {
                float timeLeft = _currentMovingDuration - timePassed;
                
                Rotate(_targetRotation, timeLeft);
            }
        }
        
        private static UnityEngine.Quaternion GetRotation(UnityEngine.Vector3 direction)
        {
            return UnityEngine.Quaternion.LookRotation(new UnityEngine.Vector3(direction.x, 0, direction.z));
        }
        
        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }
        
        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
            
            _lastRooms = null;
        }
        
        private void StartMoving(bool isTransitionFromFake)
        {
            float distance = (_targetPosition - _transformCharacter.position).magnitude;
            // Speed is random between a floor and 8, where the floor is distance/4.4 clamped to
            // 1..8. For a distance of 11, the floor is 2.5 and the duration is 0.6 + 11/speed,
            // between about 1.98 and 5.0 seconds.
            float speed = Random.Range(UnityEngine.Mathf.Min(UnityEngine.Mathf.Max(distance / 4.4f, 1.0f), 8.0f), 8.0f);

            _startTime = Time.time;
            _currentMovingDuration = PositionRandomness + distance / speed;
            // A duration over 5 seconds becomes 0, so the next late update snaps straight to the
            // target.
            _currentMovingDuration = _currentMovingDuration > 5f ? 0f : _currentMovingDuration;
            WasTransitionFromFake = isTransitionFromFake;
            enabled = true;
        }
        
        private void StopMoving()
        {
            OnMovingFinish();
        }

        private void Rotate(UnityEngine.Quaternion targetRotation, float timeLeft)
        {
            UnityEngine.Quaternion rotation = _transformCharacter.rotation;
            // Example: with 90 degrees and 0.3 s left and a 0.02 s frame, the step is 6 degrees.
            float angle = UnityEngine.Quaternion.Angle(rotation, targetRotation) * Time.deltaTime / timeLeft;
            
            _transformCharacter.rotation = UnityEngine.Quaternion.RotateTowards(rotation, targetRotation, angle);
            
            ChangeSpeedIfNeed(0f);
        }
        
        private void Move(UnityEngine.Vector3 targetPosition, float timeLeft)
        {
            UnityEngine.Vector3 position = _transformCharacter.position;
            UnityEngine.Vector3 direction = targetPosition - position;
            float distance = direction.magnitude;
            
            // Skips the step when already at the target, which also avoids facing along a zero
            // direction.
            if (distance > UnityEngine.Mathf.Epsilon)
            {
                float speed = distance / timeLeft;
                float deltaDistance = speed * Time.deltaTime;
                
                _transformCharacter.position = UnityEngine.Vector3.MoveTowards(position, targetPosition, deltaDistance);
                _transformCharacter.rotation = GetRotation(direction);
                
                ChangeSpeedIfNeed(speed);
            }
        }

        private void ChangeSpeedIfNeed(float speed)
        {
            // Compares whole-number parts, so a change from 2.9 to 2.1 raises nothing while 2.9 to
            // 3.0 does; the exact value is stored.
            if ((int) speed != (int) LastSpeed)
            {
                LastSpeed = speed;
                
                OnSpeedChanged();
            }
        }
    }
}
