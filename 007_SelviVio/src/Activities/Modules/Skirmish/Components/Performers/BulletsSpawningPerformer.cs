/*
 * Spawns the visible results of paintball shots for one activity: bullets, splashes on characters
 * and painting traces on obstacles. Each kind arrives two ways: as a local BulletsModel event for
 * shots made on this client, and as chat data from other clients. Both routes share one spawn
 * method per kind, with a flag telling them apart. Everything is filtered by activity id, and
 * bullets and character splashes are also filtered by distance from the navigation character.
 * Painting traces are kept in a bounded list and destroyed together when the component is
 * disabled.
 */
using SelviVio.Activities.Components;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Model.Users;
using System.Collections.Generic;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using UnityEngine;

namespace SelviVio.Activities.Modules.Skirmish.Components.Performers {

    public class BulletsSpawningPerformer : BaseActivityComponent {
        /// <summary>
        /// This squared limit is compared against sqrMagnitude and means 100 units: a spawn 60
        /// units away (3600) passes, while one 120 units away (14400) does not.
        /// </summary>
        private const float MaxSqrDistance = 10000f;
        /// <summary>
        /// When the 101st trace is added, the oldest is destroyed, so at most 100 stay alive.
        /// </summary>
        private const int MaxNumTraces = 100;

        [SerializeField] private BulletPerformer _bulletPrefab;
        [SerializeField] private GameObject _splashPrefab;
        [SerializeField] private GameObject _paintingTrace;

        private readonly List<GameObject> _tracesGameObjects = new List<GameObject>();

        private void OnEnable() {
            BulletsModel.OnWantStrike += WantStrikeHandler;
            BulletsModel.OnWantSplashOtherPlayer += WantSplashOtherPlayerHandler;
            BulletsModel.OnWantSplashObstacle += WantSplashObstacleHandler;
            ChatService.DataEvents.AddHandler<BulletStrikeVolatileData>(BulletStrikeHandler);
            ChatService.DataEvents.AddHandler<BulletOtherPlayerVolatileData>(BulletOtherPlayerHandler);
            ChatService.DataEvents.AddHandler<BulletObstacleVolatileData>(BulletObstacleVolatileHandler);
        }

        private void OnDisable() {
            BulletsModel.OnWantStrike -= WantStrikeHandler;
            BulletsModel.OnWantSplashOtherPlayer -= WantSplashOtherPlayerHandler;
            BulletsModel.OnWantSplashObstacle -= WantSplashObstacleHandler;
            ChatService.DataEvents.RemoveHandler<BulletStrikeVolatileData>(BulletStrikeHandler);
            ChatService.DataEvents.RemoveHandler<BulletOtherPlayerVolatileData>(BulletOtherPlayerHandler);
            ChatService.DataEvents.RemoveHandler<BulletObstacleVolatileData>(BulletObstacleVolatileHandler);

            // Traces are owned by this component, so they are removed with it.
            _tracesGameObjects.ForEach(Destroy);
            _tracesGameObjects.Clear();
        }
        
        private void WantStrikeHandler(BulletStrikeVolatileData data) {
            SpawnBulletIfNeed(data, true);
        }
        
        private void WantSplashOtherPlayerHandler(BulletOtherPlayerVolatileData data) {
            SpawnSplashOtherPlayerIfNeed(data, true);
        }
        
        private void WantSplashObstacleHandler(BulletObstacleVolatileData data) {
            SpawnSplashObstacleIfNeed(data, true);
        }

        private void BulletStrikeHandler(BulletStrikeVolatileData data) {
            SpawnBulletIfNeed(data, false);
        }

        private void BulletOtherPlayerHandler(BulletOtherPlayerVolatileData data) {
            SpawnSplashOtherPlayerIfNeed(data, false);
        }

        private void BulletObstacleVolatileHandler(BulletObstacleVolatileData data) {
            SpawnSplashObstacleIfNeed(data, false);
        }
        
        private void SpawnBulletIfNeed(BulletStrikeVolatileData data, bool isDataFromModel) {
            if (!IsSuitableForSpawn(data, isDataFromModel) || !IsSuitablePosition(data.StartPosition)) {
                return;
            }
            
            // Bullets start unrotated; BulletPerformer sets their forward each tick from the
            // movement direction.
            BulletPerformer bullet = Instantiate(_bulletPrefab, data.StartPosition, Quaternion.identity);
            
            bullet.Init(data);
        }

        private void SpawnSplashOtherPlayerIfNeed(BulletOtherPlayerVolatileData data, bool isDataFromModel) {
            if (!IsSuitableForSpawn(data, isDataFromModel)) {
                return;
            }

            // The target may be the current user, whose character comes from a separate lookup; if
            // the character is not available locally, no splash is spawned.
            BaseLocalCharacterEntity other = data.OtherId == UsersModel.CurrentUserId ? CharacterModule.GetMyLocalCharacter() : CharacterModule.GetOtherLocalCharacter(data.OtherId);
            
            if (other) {
                // Rebuilds the hit point from the character's position on this client plus the
                // offset the shooter recorded.
                InstantiateSplashIfSuitable(other.Position + data.PositionRelativeToPlayer);
            }
        }

        private void SpawnSplashObstacleIfNeed(BulletObstacleVolatileData data, bool isDataFromModel) {
            if (!IsSuitableForSpawn(data, isDataFromModel)) {
                return;
            }

            // Obstacle traces are not filtered by distance.
            UpdatePaintingTraces(data.Pose);
        }

        /// <summary>
        /// Local model data is accepted for the matching activity. Network data must also pass
        /// UsersModel.IsSenderOtherUser, since shots from this client already arrive through the
        /// model events.
        /// </summary>
        private bool IsSuitableForSpawn(VolatileActivityData data, bool isDataFromModel) {
            return data.ActivityId == ActivityId && (isDataFromModel || UsersModel.IsSenderOtherUser(data));
        }
        
        private void InstantiateSplashIfSuitable(Vector3 position) {
            if (IsSuitablePosition(position)) {
                Instantiate(_splashPrefab, position, Quaternion.identity);
            }
        }

        private void UpdatePaintingTraces(Pose pose) {
            GameObject tracePlane = Instantiate(_paintingTrace, pose.position, pose.rotation);
            
            _tracesGameObjects.Add(tracePlane);

            if (_tracesGameObjects.Count > MaxNumTraces) {
                Destroy(_tracesGameObjects[0]);
                _tracesGameObjects.RemoveAt(0);
            }
        }

        private static bool IsSuitablePosition(Vector3 position) {
            Vector3 delta = NavigationModule.TransformCharacter.position - position;
            
            return delta.sqrMagnitude <= MaxSqrDistance;
        }
    }

}
