/*
 * Moves one spawned paintball along a ballistic path and reports what it hits. Init receives the
 * shared strike data. Each player-loop tick recomputes the position from the server-time delta
 * since the shot, so every client derives the same path from the same data instead of integrating
 * per frame. Only bullets fired by the current user test the segment covered that tick, first
 * against characters and then against obstacle geometry. A hit is dispatched through BulletsModel
 * and then the bullet is destroyed. Registration with the player loop follows OnEnable and
 * OnDisable.
 */
using SelviVio.Activities.Components;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.Core;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Model.Users;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Activities.Modules.Skirmish.Components.Performers {
    
    public class BulletPerformer : BaseActivityComponent<PaintballSettingsData>, IUpdateLooped {
        private Transform _transform;
        private BulletStrikeVolatileData _data;
        /// <summary>
        /// True only when the strike was sent by the current user; it gates hit detection so hits
        /// are reported from the shooter's client.
        /// </summary>
        private bool _isMine;
        /// <summary>
        /// Set by a hit and acted on at the end of the same tick.
        /// </summary>
        private bool _needDestroy;

        /// <summary>
        /// Must run before the first ProcessUpdate, which reads _data; BulletsSpawningPerformer
        /// calls it right after Instantiate.
        /// </summary>
        public void Init(BulletStrikeVolatileData data) {
            _data = data;
            _isMine = _data.SenderUserId == UsersModel.CurrentUserId;
        }

        void IUpdateLooped.ProcessUpdate() {
            float time = ServerService.GetDeltaFromServerTime(_data.StartServerTime);
            Vector3 currentPoint = _transform.position;
            Vector3 nextPoint = CalculatePosition(time);
            Vector3 direction = nextPoint - currentPoint;
            Vector3 normalizedDirection = direction.normalized;
            float distance = direction.magnitude;

            _transform.position = nextPoint;
            _transform.forward = normalizedDirection;
            
            // Hit testing uses the segment from the previous to the new position, so targets
            // passed between ticks are still caught.
            HandlePositionIfMine(currentPoint, normalizedDirection, distance);
            DestroyIfNeed(time);
        }

        private void OnEnable() {
            _transform = transform;
            
            PlayerLoopModule.Add(this);
        }

        private void OnDisable() {
            PlayerLoopModule.Remove(this);
        }

        private Vector3 CalculatePosition(float time) {
            // Gravity applies only after FallDelay. With time 1.0, FallDelay 0.2, multiplier 1 and
            // gravity (0,-9.81,0), fallTime is 0.8 and the drop is 0.5*0.64*9.81, about 3.14
            // units, added to the straight-line movement.
            float fallTime = Mathf.Max(0, time - _data.FallDelay);
            Vector3 movement = time * (Vector3) _data.StartSpeed;
            Vector3 fall = 0.5f * fallTime * fallTime * _data.FallMultiplier * Physics.gravity;

            return (Vector3) _data.StartPosition + movement + fall;
        }

        private void HandlePositionIfMine(Vector3 origin, Vector3 direction, float distance) {
            if (_isMine) {
                HandlePosition(origin, direction, distance);
            }
        }

        private void HandlePosition(Vector3 origin, Vector3 direction, float distance) {
            // Characters are checked before obstacles, so a character in front of a wall takes the
            // hit and the raycast is skipped.
            OtherLocalCharacterEntity other = CharacterModule.GetIntersectedCharacterIfExist(origin, direction, distance, out Vector3 point, 1.8f, 0.35f);
            
            if (other) {
                HandleOther(other, point);
                return;
            }
            
            LayerMask mask = Core.Constants.Layers.Activities[0];
            bool isRaycastHit = Physics.Raycast(origin, direction, out RaycastHit hit, distance, mask);
            
            if (isRaycastHit) {
                HandleObstacle(hit);
            }
        }

        private void HandleOther(BaseLocalCharacterEntity other, Vector3 point) {
            BulletsModel.DispatchWantSplashOtherPlayer(CreateOtherPlayerData(other, point));
            
            _needDestroy = true;
        }
        
        private void HandleObstacle(RaycastHit hit) {
            BulletsModel.DispatchWantSplashObstacle(CreateObstacleData(hit));
            
            _needDestroy = true;
        }

        private void DestroyIfNeed(float time) {
            // Either a reported hit or exceeding MaxFlyDuration ends the bullet; MaxFlyDuration is
            // measured in the same server-time units as the delta.
            if (_needDestroy || time > _data.MaxFlyDuration) {
                Destroy(gameObject);
            }
        }
        
        /// <summary>
        /// The hit point is stored relative to the hit character, so receivers can place the splash
        /// around where they see that character.
        /// </summary>
        private BulletOtherPlayerVolatileData CreateOtherPlayerData(BaseLocalCharacterEntity other, Vector3 point) {
            int otherId = other.UserId;
            BulletOtherPlayerVolatileData data = new BulletOtherPlayerVolatileData() {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,
                PositionRelativeToPlayer = point - other.Position,
                OtherId = otherId,
                SenderName = UsersModel.CurrentBadge.Name,
                OtherName = UsersModel.GetBadge(otherId).Name,
            };

            return data;
        }

        private BulletObstacleVolatileData CreateObstacleData(RaycastHit hit) {
            Vector3 point = hit.point;
            // LookRotation aligns the pose's forward with the surface normal, which orients the
            // painting trace on the obstacle.
            Quaternion rotation = Quaternion.LookRotation(hit.normal);
            BulletObstacleVolatileData data = new BulletObstacleVolatileData() {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,
                Pose = new Pose(point, rotation),
                SenderName = UsersModel.CurrentBadge.Name,
            };
            
            return data;
        }

    }

}
