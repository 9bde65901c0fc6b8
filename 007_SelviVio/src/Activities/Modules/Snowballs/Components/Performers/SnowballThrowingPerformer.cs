using SelviVio.Activities.Components;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Snowballs.Constants;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Entities;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Activities.Modules.Snowballs.Components.Performers
{
    /// <summary>
    /// Turns a use of item 0 into a throw from the hand: the snow comes into the hand, the ball
    /// leaves it along the hand's forward and up and falls under gravity, and a hit on another
    /// character is counted and shows the hit effect. Uses before the recharge are ignored.
    /// </summary>
    public class SnowballThrowingPerformer : BaseActivityComponent, IUpdateLooped
    {
        private enum Phase
        {
            None,
            Scooping,
            InHand,
            Flying,
            Hit,
        }

        [SerializeField] private Transform _transformHand;
        [SerializeField] private Snowball _snowball;

        private Phase _phase;
        private bool _isInProgress;
        private float _startTime = float.NegativeInfinity;
        private float _hitTime;
        private Vector3 _startPosition;
        private Vector3 _startSpeed;

        private bool IsRecharged => Time.time - _startTime >= SnowballValues.RechargedTime;

        //__________________________________________________________________________________________
        void IUpdateLooped.ProcessUpdate()
        {
            // Seconds since the throw started; every step of the throw is timed from there.
            float time = Time.time - _startTime;

            HoldIfNeed(time);
            ReleaseIfNeed(time);
            FlyIfNeed(time);
            FinishProgressIfNeed(time);
            HideIfNeed(time);
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
            InventoryModel.OnInventoryItemApplied += InventoryItemAppliedHandler;
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
            InventoryModel.OnInventoryItemApplied -= InventoryItemAppliedHandler;

            // The activity's finish resets the pose; a throw in progress goes with it.
            _phase = Phase.None;
            _isInProgress = false;
            _snowball.Hide();
        }

        //__________________________________________________________________________________________
        private void InventoryItemAppliedHandler(int activityId, int itemId)
        {
            if (activityId == ActivityId && itemId == 0 && IsRecharged)
            {
                StartThrow();
            }
        }

        private void StartThrow()
        {
            _startTime = Time.time;
            _phase = Phase.Scooping;
            _isInProgress = true;
            _snowball.Hide();

            SnowballsModule.ProcessProgressStarted();
        }

        private void HoldIfNeed(float time)
        {
            if (_phase == Phase.Scooping && time >= SnowballValues.SnowInHandTime)
            {
                _phase = Phase.InHand;
            }

            if (_phase == Phase.InHand)
            {
                _snowball.ShowAt(_transformHand.position);
            }
        }

        private void ReleaseIfNeed(float time)
        {
            if (_phase == Phase.InHand && time >= SnowballValues.MinTimeToThrow)
            {
                _phase = Phase.Flying;
                _startPosition = _transformHand.position;
                _startSpeed = _transformHand.forward * SnowballValues.ForwardFactor + Vector3.up * SnowballValues.UpFactor;
            }
        }

        private void FlyIfNeed(float time)
        {
            if (_phase != Phase.Flying)
            {
                return;
            }

            Vector3 currentPoint = _snowball.Position;
            Vector3 direction = CalculatePosition(time - SnowballValues.MinTimeToThrow) - currentPoint;
            // Each frame tests the segment flown since the last one, so a fast ball does not pass
            // through a character between frames.
            OtherLocalCharacterEntity other = CharacterModule.GetIntersectedCharacterIfExist(currentPoint, direction.normalized, direction.magnitude, out Vector3 point);

            if (other)
            {
                Hit(other, point);
            }
            else
            {
                _snowball.ShowAt(currentPoint + direction);
            }
        }

        private Vector3 CalculatePosition(float flyTime)
        {
            // s = v·t + ½·g·t², with gravity pulling straight down.
            return _startPosition + flyTime * _startSpeed + 0.5f * SnowballValues.Gravity * flyTime * flyTime * Vector3.down;
        }

        private void Hit(OtherLocalCharacterEntity other, Vector3 point)
        {
            _phase = Phase.Hit;
            _hitTime = Time.time;
            _snowball.ShowHitAt(point);

            SnowballsModule.ProcessHit(other);
        }

        private void FinishProgressIfNeed(float time)
        {
            if (_isInProgress && time >= SnowballValues.MaxTimeToThrow)
            {
                _isInProgress = false;
                SnowballsModule.ProcessProgressFinished();
            }
        }

        private void HideIfNeed(float time)
        {
            // A ball that hit nothing is gone by the recharge; a hit shows its effect for the hit
            // duration.
            bool isMissGone = _phase == Phase.Flying && time >= SnowballValues.RechargedTime;
            bool isHitGone = _phase == Phase.Hit && Time.time - _hitTime >= SnowballValues.HitDuration;

            if (isMissGone || isHitGone)
            {
                _phase = Phase.None;
                _snowball.Hide();
            }
        }
    }
}
