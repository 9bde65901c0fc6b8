/*
 * Tracks the prefabs offered to each slot id and how many slot holders are registered per id.
 * AddItems and RemoveItems apply lists of SlotsData, changing a slot's prefab list only where
 * needed and raising OnItemAdded or OnItemRemoved once per changed prefab. RegisterSlots and
 * UnregisterSlots count holders and raise OnAvailableSlotsChanged around the point where
 * availability flips.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Model
{
    public static class SlotsModel
    {
        private static readonly Dictionary<int, List<GameObject>> PrefabsBySlotsId = new ();
        private static readonly Dictionary<int, int> NumSlotsById = new ();

        public static event Action<int, GameObject> OnItemAdded = (_, _) => { };
        public static event Action<int, GameObject> OnItemRemoved = (_, _) => { };
        public static event Action OnAvailableSlotsChanged = () => { };

        public static List<GameObject> GetItemsPrefabs (int slotsId)
        {
            return PrefabsBySlotsId.GetOrAddNew(slotsId);
        }
        public static void AddItems(List<SlotsData> items)
        {
            items.ForEach(AddItemIfNeed);
        }
        public static void RemoveItems(List<SlotsData> items)
        {
            items.ForEach(RemoveItemIfNeed);
        }

        public static void RegisterSlots(int slotsId)
        {
            int num = GetNumSlots(slotsId);
            ChangeNumSlotsAndDispatchIfNeed(slotsId, num + 1);
        }
        public static void UnregisterSlots(int slotsId)
        {
            int num = GetNumSlots(slotsId);
            // An unregister at 0 stores -1, and a following register brings the count back only to
            // 0.
            ChangeNumSlotsAndDispatchIfNeed(slotsId, num - 1);
        }
        public static bool AreSlotsAvailable(int slotsId)
        {
            return GetNumSlots(slotsId) > 0;
        }
        
        private static int GetNumSlots(int slotsId)
        {
            return NumSlotsById.GetOrDefault(slotsId);
        }
        private static void ChangeNumSlotsAndDispatchIfNeed(int slotsId, int num)
        {
            NumSlotsById[slotsId] = num;
            
            // Fires whenever the new count is 0 or 1. Registering the first holder (0 to 1) and
            // unregistering the last (1 to 0) both fire, 1 to 2 doesn't, and 2 to 1 fires as well.
            if (num == 0 || num == 1)
            {
                OnAvailableSlotsChanged();
            }
        }
        private static void AddItemIfNeed(SlotsData item)
        {
            AddOrRemoveItemIfNeed(item, false, OnItemAdded, (list, i) => list.Add(i));
        }
        private static void RemoveItemIfNeed(SlotsData item)
        {
            AddOrRemoveItemIfNeed(item, true, OnItemRemoved, (list, i) => list.Remove(i));
        }
        private static void AddOrRemoveItemIfNeed(
            SlotsData item,
            bool toRemove,
            Action<int, GameObject> dispatchAction,
            Action<List<GameObject>, GameObject> listAction)
        {
            var slotsId = item._slotsId;
            var itemPrefabs = item._prefabs;
            List<GameObject> prefabs = GetItemsPrefabs(item._slotsId);
            
            itemPrefabs.ForEach(prefab =>
            {
                // Adding acts only on prefabs not yet in the slot's list and removing only on ones
                // present, so repeated AddItems calls don't duplicate entries or events.
                if (prefabs.Contains(prefab) == toRemove)
                {
                    prefabs.Remove(prefab);
                    listAction(prefabs, prefab);
                    dispatchAction(slotsId, prefab);
                }
            });
        }
    }
}
