/*
 * Animates a non-player bot either seated or wandering a rectangular area. One StartWith overload
 * seats it in the SittingB state with optional clapping. The other places it at a random point
 * and, unless told to keep a stable pose, sends it walking to random targets. While enabled it is
 * updated through PlayerLoopModule: each update toggles the clap feature on its schedule and, for
 * wandering bots, alternates walks with an idle, dance or feature pause. Child
 * AutoDeactivateFeature objects gathered in Awake serve as the clap and random features.
 */
using System.Collections.Generic;
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common {
    public class BotPerformer : MonoBehaviour, IUpdateLooped {
        /// <summary>
        /// A roll from 0 to 19 is split by these bounds: 0–9 idle (half the time), 10–14 dance and
        /// 15–19 feature (a quarter each).
        /// </summary>
        private const int RandomRange = 20;
        private const int IdleMaxRandom = 10;
        private const int DancingMaxRandom = 15;
        private const int IdlePauseDuration = 5;
        private const int DancingDuration = 10;
        private const int FeatureDuration = 6;
        private const float ClapDuration = 6;
        /// <summary>
        /// Clapping lasts ClapDuration seconds out of every ClapPeriod seconds.
        /// </summary>
        private const float ClapPeriod = 30;
        /// <summary>
        /// Compared with a squared distance, so a walk ends within one unit of its target.
        /// </summary>
        private const float MaxTargetSqrMagnitude = 1;
        private const float MinSpeed = 2;
        private const float MaxSpeed = 8;
        private const float MinRunningStateSpeed = 4;
        
        private Transform _transformBot;
        private Animator _animator;
        private CharacterQuad _characterQuad;

        private List<GameObject> _gameObjectsFeatures;
        private Transform _randomArea;
        private bool _randomNearFront;

        private bool _hasStablePose;
        private bool _useClap;

        private float _createTime;
        private float _clapTimeOffset;
        
        private bool _isWalkNow;
        private bool _needGo;
        private float _effectFinishTime;
        private float _currentWalkSpeed;
        private Vector3 _targetPosition;

        public void StartWith(Transform sit, Vector3 sitOffset, float sitAngle, bool withClap) {
            _hasStablePose = true;
            _useClap = withClap;
            _createTime = Time.time;
            // Shifts each bot's clap phase by up to ClapDuration seconds.
            _clapTimeOffset = Random.value * ClapDuration;

            _characterQuad.SetState(1);
            TakeSeat(sit, sitOffset, sitAngle);
            UpdateAnimation(CharacterState.SittingB);
        }
        
        public void StartWith(BotsContainerEntity botsContainer, Transform randomArea, bool randomNearFront, bool hasStablePose) {
            _hasStablePose = hasStablePose;
            _randomArea = randomArea;
            _randomNearFront = randomNearFront;

            _characterQuad.SetState(0);
            
            // Starts at one random point, facing another.
            _transformBot.position = GetRandomPosition();
            _transformBot.forward = (GetRandomPosition() - _transformBot.position).normalized;
        }

        void IUpdateLooped.ProcessUpdate() {
            ClapIfNeed();
            if (!_hasStablePose) {
                StartWalkIfNeed();
                ProcessWalkIfNeed();    
            }
        }

        private void Awake() {
            InitFeatures();

            _transformBot = gameObject.transform;
            _animator = GetComponentInChildren<Animator>();
            _characterQuad = GetComponentInChildren<CharacterQuad>();
            // Makes the first update start a walk.
            _needGo = true;
        }

        private void OnEnable() {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable() {
            PlayerLoopModule.Remove(this);
        }

        private void InitFeatures() {
            // Passing true also collects features that are currently inactive. The first one found
            // is the one ClapIfNeed toggles.
            var autoDeactivateFeatures = gameObject.GetComponentsInChildren<AutoDeactivateFeature>(true);
            _gameObjectsFeatures = new List<GameObject>();
            foreach (var autoDeactivateFeature in autoDeactivateFeatures) {
                _gameObjectsFeatures.Add(autoDeactivateFeature.gameObject);
            }
        }

        private void TakeSeat(Transform sit, Vector3 sitOffset, float sitAngle) {
            _transformBot.CopyPose(sit);
            _transformBot.position = sit.TransformPoint(sitOffset);
            // Keeps only yaw, the seat's Y angle plus sitAngle, with pitch and roll at zero.
            _transformBot.rotation = Quaternion.Euler(0, sit.rotation.eulerAngles.y + sitAngle, 0);
        }

        private void ClapIfNeed() {
            if (_useClap) {
                // Example with an offset of 2.5: at 10 s elapsed the value is 7.5, so the clap is
                // off; at 35 s it is 32.5 % 30 = 2.5, so it is on. Before the offset has passed,
                // the difference is negative and C# % keeps the sign, so the result is below
                // ClapDuration and the clap shows.
                bool needClap = (Time.time - _createTime - _clapTimeOffset) % ClapPeriod < ClapDuration;
                var featureClap = _gameObjectsFeatures[0];

                if (needClap && !featureClap.activeSelf) {
                    featureClap.SetActive(true);
                }

                if (!needClap && featureClap.activeSelf) {
                    featureClap.SetActive(false);
                }
            }
        }

        private void StartWalkIfNeed() {
            if (_needGo && !_isWalkNow) {
                StartWalk();
            }

            // Runs after the start check, so a walk begins on the update after the pause ends
            // rather than the same one.
            if (!_isWalkNow && Time.time > _effectFinishTime) {
                _needGo = true;
            }
        }

        private void StartWalk() {
            _needGo = false;
            _isWalkNow = true;
            // The float overload can return either bound. Speeds below MinRunningStateSpeed (4)
            // play Walking and the rest play Running.
            _currentWalkSpeed = Random.Range(MinSpeed, MaxSpeed);
            _targetPosition = GetRandomPosition();
            _transformBot.forward = (_targetPosition - _transformBot.position).normalized;
            _gameObjectsFeatures.SetState(false);
            UpdateAnimation(_currentWalkSpeed < MinRunningStateSpeed ? CharacterState.Walking : CharacterState.Running);
        }

        private void ProcessWalkIfNeed() {
            if (_isWalkNow) ProcessWalk();
        }

        private void ProcessWalk() {
            var position = _transformBot.position;
            if ((position - _targetPosition).sqrMagnitude < MaxTargetSqrMagnitude) {
                ProcessWalkFinished();
            }
            else {
                _transformBot.position = Vector3.MoveTowards(position, _targetPosition, _currentWalkSpeed * Time.deltaTime);
            }
        }
        
        private void ProcessWalkFinished() {
            // The int overload excludes its upper bound, so rand runs from 0 to 19.
            var rand = Random.Range(0, RandomRange);
            if (rand < IdleMaxRandom) {
                UpdateAnimation(CharacterState.Idle);
                _effectFinishTime = Time.time + IdlePauseDuration;
            } else if (rand < DancingMaxRandom) {
                // The int overload excludes Dancing10 itself, so the cast takes values from
                // DancingMike up to just below Dancing10.
                var newState = (CharacterState)Random.Range((int)CharacterState.DancingMike, (int)CharacterState.Dancing10);
                _effectFinishTime = Time.time + DancingDuration;
                UpdateAnimation(newState);
            } else {
                _effectFinishTime = Time.time + FeatureDuration;
                _gameObjectsFeatures.GetRandomFrom().SetActive(true);
                UpdateAnimation(CharacterState.Idle);
            }
            _isWalkNow = false;
        }

        private void UpdateAnimation(CharacterState state) {
            _animator.SetInteger(AnimationParameters.PlayerStateId, (int)state);
        }

        private Vector3 GetRandomPosition() {
            float x = 0.5f - Random.value;
            // x spans -0.5 to 0.5 in the area's local space. With _randomNearFront, multiplying
            // two random values biases z toward the +0.5 edge; for example, 0.6 × 0.5 gives z =
            // 0.2. TransformPoint applies the area's scale, so the area's transform sets the size.
            float z = 0.5f - Random.value * (_randomNearFront ? Random.value : 1);
            return _randomArea.TransformPoint(x, 0, z);
        }
    }
}
