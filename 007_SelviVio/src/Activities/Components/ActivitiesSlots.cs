/*
 * Keeps a container's children in step with the prefab list that SlotsModel holds for one slots
 * id, instantiating one item per prefab and destroying items whose prefab is gone. On enable it
 * first reconciles against the model's current list, then follows the model's added and removed
 * events, then registers the slots id. On disable it unsubscribes and unregisters but leaves the
 * items in place, so the next enable only touches what changed. _prefabs and _itemByPrefab are
 * always changed together, so each tracked prefab has exactly one live item.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.EnumAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Components
{
    public class ActivitiesSlots : MonoBehaviour, IWithEnumAttributes
    {
        [ActivitiesSlotsEnum]
        [SerializeField] private int _slotsId;
        [SerializeField] private Transform _transformContainer;
        [SerializeField] private bool _addAsFirstSibling;

        private readonly List<GameObject> _prefabs = new List<GameObject>();
        private readonly Dictionary<GameObject, GameObject> _itemByPrefab = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Unity's overloaded bool check sends an unassigned or destroyed container back to this
        /// component's own transform.
        /// </summary>
        private Transform TransformContainer => !_transformContainer ? transform : _transformContainer;

        #region MonoBehaviour

        private void OnEnable()
        {
            RecreateItems();
            AddHandlers();
            SlotsModel.RegisterSlots(_slotsId);
        }

        private void OnDisable()
        {
            RemoveHandlers();
            SlotsModel.UnregisterSlots(_slotsId);
        }

        #endregion

        #region Private

        private void RecreateItems()
        {
            List<GameObject> prefabs = SlotsModel.GetItemsPrefabs(_slotsId);
            // Except yields distinct elements, so a prefab listed twice by the model is
            // instantiated once. Example: the model lists A and B while B and C are tracked, so
            // C's item is destroyed, A is instantiated and B's item is kept.
            List<GameObject> addedPrefabs = prefabs.Except(_prefabs).ToList();

            // ToList copies the difference before RemovePrefab starts editing _prefabs, which the
            // lazy Except would still be reading.
            _prefabs.Except(prefabs).ToList().ForEach(RemovePrefab);
            addedPrefabs.ForEach(AddPrefab);
        }

        private void AddHandlers()
        {
            SlotsModel.OnItemAdded += ItemAddedHandler;
            SlotsModel.OnItemRemoved += ItemRemovedHandler;
        }

        private void RemoveHandlers()
        {
            SlotsModel.OnItemAdded -= ItemAddedHandler;
            SlotsModel.OnItemRemoved -= ItemRemovedHandler;
        }

        private void ItemAddedHandler(int slotsId, GameObject prefab)
        {
            // The model raises these events for every slots id, so only this component's id is
            // acted on.
            if (_slotsId == slotsId)
            {
                AddIfNotExist(prefab);
            }
        }

        private void ItemRemovedHandler(int slotsId, GameObject prefab)
        {
            if (_slotsId == slotsId)
            {
                RemoveIfExist(prefab);
            }
        }

        private void AddIfNotExist(GameObject prefab)
        {
            // Guards against an event for a prefab that is already placed, such as one just added
            // by RecreateItems.
            if (!_itemByPrefab.ContainsKey(prefab))
            {
                AddPrefab(prefab);
            }
        }

        private void RemoveIfExist(GameObject prefab)
        {
            if (_itemByPrefab.ContainsKey(prefab))
            {
                RemovePrefab(prefab);
            }
        }

        private void AddPrefab(GameObject prefab)
        {
            GameObject item = Instantiate(prefab, TransformContainer);
            _itemByPrefab[prefab] = item;
            _prefabs.Add(prefab);
            if (_addAsFirstSibling)
            {
                // Each new item moves to the top of the container, so the newest item ends up
                // first.
                item.transform.SetAsFirstSibling();
            }
        }

        private void RemovePrefab(GameObject prefab)
        {
            // The dictionary indexer throws for an untracked prefab; callers reach here only
            // through a diff of _prefabs or a ContainsKey check.
            GameObject item = _itemByPrefab[prefab];
            _itemByPrefab.Remove(prefab);
            _prefabs.Remove(prefab);
            Destroy(item);
        }

        #endregion
    }
}
