/*
 * Spawns decorative bot avatars when enabled and removes them when disabled. The serialized _type
 * chooses the layout: seat types fill a random subset of each SitsCollection's seats, while stand
 * and walking types put a random number of bots in each random area. Each bot is a random avatar
 * prefab taken from a clamped index range. It gets a features prefab instance as a child and a
 * BotPerformer that receives its placement settings. Spawned roots are tracked in one list so that
 * DestroyBots can release all of them together.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using UnityEngine;
using PrinoNo.AddressablesLib.Model.Utils;
using Object = UnityEngine.Object;

namespace SelviVio.App.Modules.Character.Entities
{
    public class BotsContainerEntity : MonoBehaviour
    {
        [SerializeField] private GameObject _gameObjectFeaturesPrefab;

        [SerializeField] private Type _type;

        [SerializeField] private List<Transform> _randomAreas;
        [SerializeField] private bool _randomNearFront;

        [SerializeField] private List<SitsCollection> _sitsCollections;

        [SerializeField] private int _minNumBots;
        [SerializeField] private int _maxNumBots;
        
        [SerializeField] private int _minAvatarIndex;
        /// <summary>
        /// Together with the clamping in CreateBot, this default lets bots use every prefab from
        /// _minAvatarIndex up to the end of the array.
        /// </summary>
        [SerializeField] private int _maxAvatarIndex = short.MaxValue;

        private static AvatarPrefabHolder[] Prefabs =>
            WardrobeModule
                .WardrobeAssets
                ._customAvatarPrefabs;

        /// <summary>
        /// Holds only the root object of each bot; the features instance is a child and goes with
        /// it.
        /// </summary>
        private readonly List<GameObject> _botsGameObjects = new List<GameObject>();

        #region Unity events

        private void OnEnable()
        {
            // Paired with OnDisable, so re-enabling the object spawns a fresh set of bots.
            CreateBots();
        }

        private void OnDisable()
        {
            DestroyBots();
        }

        #endregion

        private void CreateBots()
        {
            switch (_type)
            {
                case Type.Seat:
                case Type.SeatWithClap:
                {
                    CreateSitBots();
                    break;
                }
                case Type.Stand:
                case Type.Walking:
                {
                    CreateRandomAreaBots();
                    break;
                }
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void DestroyBots()
        {
            // Each tracked bot is passed to the addressables release helper. The list is then
            // emptied so that a later disable does not touch objects that are already gone.
            _botsGameObjects
                .ForEach(AddressablesUtil.ReleaseAndDestroy);

            _botsGameObjects.Clear();
        }

        #region Seats

        private void CreateSitBots()
        {
            _sitsCollections.ForEach(CreateSitBots);
        }

        private void CreateSitBots(SitsCollection sitsCollection)
        {
            var sitTransforms = sitsCollection._sits;
            // Random.Range on ints excludes the upper bound, hence the +1, so the count runs from
            // min to max inclusive and is then capped at the seat count. Example: min 2, max 6 and
            // 4 seats; a draw of 5 is capped to 4.
            var totalCount = Mathf
                    .Min(Random
                        .Range(_minNumBots, _maxNumBots + 1),
                        sitTransforms.Length);

            var canDoClap = _type == Type.SeatWithClap;

            // Inserting each seat at a random position among those already placed gives a random
            // ordering, so the first totalCount entries are distinct seats.
            var randomSits = new List<Transform>();
            var count = 0;
            sitTransforms.ToList().ForEach(s =>
            {
                var randomIndex = Random.Range(0, count + 1);
                randomSits.Insert(randomIndex, s);
                count++;
            });

            // totalCount never exceeds the number of seats, so randomSits[i] stays in range.
            for (var i = 0; i < totalCount; i++)
            {
                var current = randomSits[i];
                CreateBot().StartWith(current, sitsCollection._sitOffset, sitsCollection._sitAngle, canDoClap);
            }
        }

        #endregion

        #region Random Area

        private void CreateRandomAreaBots()
        {
            _randomAreas.ForEach(CreateRandomAreaBots);
        }

        private void CreateRandomAreaBots(Transform randomArea)
        {
            // Stand bots get a stable pose and Walking bots do not.
            var hasStablePose = _type == Type.Stand;

            // Unlike seats, this count has no cap, and each area draws its own count.
            var totalCount = Random.Range(_minNumBots, _maxNumBots + 1);

            for (var i = 0; i < totalCount; i++)
            {
                CreateBot().StartWith(this, randomArea, _randomNearFront, hasStablePose);
            }
        }

        #endregion

        private BotPerformer CreateBot()
        {
            // The +1 makes _maxAvatarIndex inclusive, because the int Random.Range excludes its
            // upper bound. Example: with 10 prefabs, min 2 and max 4 give Range(2, 5), which picks
            // 2, 3 or 4. The default max clamps to 10 and covers the whole array.
            var clampedMinAvatarIndex = Mathf.Clamp(_minAvatarIndex, 0, Prefabs.Length);
            var clampedMaxAvatarIndex = Mathf.Clamp(_maxAvatarIndex + 1, 0, Prefabs.Length);
            var prefab = Prefabs[Random.Range(clampedMinAvatarIndex, clampedMaxAvatarIndex)];
            var gameObject = Object.Instantiate(prefab).gameObject;

            // Parented under the bot, so destroying the bot root also removes the features.
            Instantiate(_gameObjectFeaturesPrefab, gameObject.transform);
            _botsGameObjects.Add(gameObject);
            
            return gameObject.AddComponent<BotPerformer>();
        }

        /// <summary>
        /// Serializable so that Unity can edit the collections as a list in the inspector.
        /// </summary>
        [System.Serializable]
        private class SitsCollection
        {
            public Transform[] _sits;
            public Vector3 _sitOffset;
            public float _sitAngle;
        }

        private enum Type
        {
            Seat,
            SeatWithClap,
            Stand,
            Walking
        }
    }
}
