/*
 * Keeps track of the player's own character and of the characters of other users. It also spawns
 * the player's networked character. Other users' characters live in a dictionary keyed by user id
 * and in a list, and every create and destroy path updates both. The own character must first be
 * made by CreateMyLocalCharacter, because the teleport, feature and parent methods use the stored
 * entity and its transform. The intersection queries test points, or samples along a ray, against
 * an upright cylinder around each other character, in list order.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Model;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Network;
using SelviVio.Libs.GeometryLib.Model.Data;
using SelviVio.Libs.GeometryLib.Model.Utils;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.App.Modules.Character
{
    public class CharacterModule : BaseModule<CharacterModule>
    {
        /// <summary>
        /// The empty default handler means Invoke never meets a null delegate, even with no
        /// subscribers.
        /// </summary>
        public static event Action<Transform> OnMyLocalCharacterCreated = transformMyCharacter => { };

        /// <summary>
        /// This dictionary and the list below always hold the same entities. The dictionary serves
        /// lookups by user id, and the list serves iteration in creation order.
        /// </summary>
        private static readonly Dictionary<int, OtherLocalCharacterEntity> OtherLocalCharacterByUserId = new Dictionary<int, OtherLocalCharacterEntity>();
        private static readonly List<OtherLocalCharacterEntity> OtherLocalCharacters = new List<OtherLocalCharacterEntity>();

        private static MyLocalCharacterEntity _myLocalCharacter;
        private static Transform _transformMyCharacter;
        
        public static void CreateMyNetworkCharacter(Pose startPose)
        {
            // If the own character already exists, the network character spawns at that
            // character's current pose. Otherwise it spawns at startPose.
            var pose = _transformMyCharacter != null
                ? PoseUtil.GetPose(_transformMyCharacter)
                : startPose;
            
            NetworkService.Instantiate(NetworkService.PrefabIdKind.NetworkCharacter, pose);
        }

        public static void CreateOtherCharacterIfNotExist(int userId)
        {
            // A duplicate user id is ignored, so an existing entity is never replaced.
            if (IsOtherCharacterExist(userId)) return;
            
            // CreateOtherCharacter only instantiates the entity. Registering it in both
            // collections happens here.
            OtherLocalCharacterByUserId[userId] = CreateOtherCharacter(userId);
            OtherLocalCharacters.Add(OtherLocalCharacterByUserId[userId]);
        }

        public static void DestroyOtherCharacterIfExist(int userId)
        {
            if (IsOtherCharacterExist(userId))
            {
                DestroyOtherCharacter(userId);
            }
        }
        
        public static MyLocalCharacterEntity CreateMyLocalCharacter(int userId)
        {
            _myLocalCharacter = CreateLocalCharacter<MyLocalCharacterEntity>(NetworkService.PrefabIdKind.MyLocalCharacter, userId);
            // The transform is cached for CreateMyNetworkCharacter and ChangeMyCharacterParent,
            // and DestroyMyLocalCharacter clears it.
            _transformMyCharacter = _myLocalCharacter.transform;
            // Subscribers run only after both fields are set.
            OnMyLocalCharacterCreated.Invoke(_transformMyCharacter);

            return _myLocalCharacter;
        }

        /// <summary>
        /// The returned entity is not added to either collection, so the lookup, destroy and
        /// intersection methods don't see it unless it is registered through
        /// CreateOtherCharacterIfNotExist.
        /// </summary>
        public static OtherLocalCharacterEntity CreateOtherCharacter(int userId)
        {
            return CreateLocalCharacter<OtherLocalCharacterEntity>(NetworkService.PrefabIdKind.OtherLocalCharacter, userId);
        }

        public static void TeleportMe(ZoneData data)
        {
            TeleportMe(ZoneUtil.GetRandomPose(data));
        }

        public static void TeleportMe(int locationId)
        {
            TeleportMe(NavigationModule.GetRandomPose(locationId));
        }

        public static void TeleportMe(int roomId, int areaIndex)
        {
            var pose = Pose.identity;
            // The position comes from the given room and area, and only the rotation is randomized
            // separately.
            pose.position = NavigationModule.GetRandomPosition(roomId, areaIndex);
            pose.rotation = RandomUtil.GetRandomRotationY();
            TeleportMe(pose);
        }

        public static MyLocalCharacterEntity GetMyLocalCharacter()
        {
            return _myLocalCharacter;
        }

        public static IEnumerable<OtherLocalCharacterEntity> GetOtherLocalCharacters()
        {
            // The live list itself is returned, so callers see later additions and removals.
            return OtherLocalCharacters;
        }

        public static OtherLocalCharacterEntity GetOtherLocalCharacter(int userId)
        {
            return CollectionsUtil.GetOrNull(userId, OtherLocalCharacterByUserId);
        }

        public static void DestroyAllOtherCharacters()
        {
            // Every game object is destroyed before both collections are cleared.
            OtherLocalCharacters.ForEach(o => UnityEngine.Object.Destroy(o.gameObject));
            OtherLocalCharacters.Clear();
            OtherLocalCharacterByUserId.Clear();
        }

        public static void DestroyMyLocalCharacter()
        {
            // Unity's overloaded comparison also treats an already destroyed object as null.
            // Clearing the transform makes CreateMyNetworkCharacter fall back to its startPose.
            if (_myLocalCharacter != null)
            {
                UnityEngine.Object.Destroy(_myLocalCharacter.gameObject);
                _myLocalCharacter = null;
                _transformMyCharacter = null;
            }
        }

        public static void ActivateFeature(FeatureKind featureKind)
        {
            // This requires CreateMyLocalCharacter to have run; otherwise _myLocalCharacter is
            // null.
            _myLocalCharacter.ActivateFeature(featureKind);
        }
        
        public static void DeactivateFeature(FeatureKind featureKind)
        {
            _myLocalCharacter.DeactivateFeature(featureKind);
        }

        public static OtherLocalCharacterEntity GetIntersectedCharacterIfExist(Vector3 position, float height = 1.8f, float radius = .35f)
        {
            // The point hits when its horizontal distance is within radius and delta.y is at most
            // height; only that upper bound on y is checked. For example, with radius 0.35 the
            // squared limit is 0.1225, so an offset of (0.3, 1.0, 0.2) gives 0.09 + 0.04 = 0.13
            // and misses. The first hit in list order wins.
            foreach (var other in OtherLocalCharacters)
            {
                var delta = position - other.Position;
                if (delta.y <= height &&
                    delta.x * delta.x + delta.z * delta.z <= radius * radius)
                {
                    return other;
                }
            }
            
            return null;
        }

        public static OtherLocalCharacterEntity GetIntersectedCharacterIfExist(Vector3 origin, Vector3 direction, 
            float distance, out Vector3 point, float height = 1.8f, float radius = 0.35f)
        {
            // Samples are spaced no more than radius apart. Example: distance 1.0, radius 0.35
            // gives count 4.857 and step 1.0 / 3.857 ≈ 0.259 along direction. The loop then runs i
            // = 0..4, so the last sample lies at about 1.037.
            var count = 2 + distance / radius;
            var step = distance / (count - 1) * direction;
            for (var i = 0; i < count; i++)
            {
                var other = GetIntersectedCharacterIfExist(
                    point = origin + step * i, height, radius);
                if (other != null)
                {
                    return other;
                }
            }

            // On a miss, point is reset to zero.
            point = Vector3.zero;
            return null;
        }

        public static void ChangeMyCharacterParent(Transform parent)
        {
            // This needs the own character to exist; its cached transform is null before creation
            // and after destruction.
            _transformMyCharacter.parent = parent;
        }

        private static bool IsOtherCharacterExist(int userId)
        {
            return OtherLocalCharacterByUserId.ContainsKey(userId);
        }
        
        private static void TeleportMe(Pose pose)
        {
            NavigationModule.CreateMapTextureIfNotYet();
            
            _myLocalCharacter.ApplyTeleported(pose);
        }

        /// <summary>
        /// The prefab is deactivated before cloning, so the copy starts inactive and Unity runs
        /// none of its Awake or OnEnable until InitWith has set the user id. The prefab itself is
        /// left inactive.
        /// </summary>
        private static T CreateLocalCharacter<T>(NetworkService.PrefabIdKind prefabIdKind, int userId) where T : BaseLocalCharacterEntity
        {
            var prefab = NetworkService.GetPrefab(prefabIdKind);
            prefab.SetActive(false);
            var gameObject = UnityEngine.Object.Instantiate(prefab);
            // Passing true is needed to find the component while the object is still inactive.
            var component = gameObject.GetComponentInChildren<T>(true);
            component.InitWith(userId);
            gameObject.SetActive(true);

            return component;
        }
        
        private static void DestroyOtherCharacter(int userId)
        {
            // This is only reached after the existence check. The entity is removed from both
            // collections before its object is destroyed.
            var otherCharacter = GetOtherLocalCharacter(userId);
            OtherLocalCharacterByUserId.Remove(userId);
            OtherLocalCharacters.Remove(otherCharacter);
            UnityEngine.Object.Destroy(otherCharacter.gameObject);
        }
    }
}
