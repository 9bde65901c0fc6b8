/*
 * Keeps a static map of inventories by activity id, each created on first access, and exposes item
 * reads, initialization and use by activity and item id. Reads hand out items as
 * IInventoryItemReadonly; in this class only InitInventoryItem and ApplyInventoryItem change them.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Model.Data.Inventory;
using SelviVio.Activities.Model.Interfaces;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Model
{
    public static class InventoryModel
    {
        public static event Action<int, int> OnInventoryItemApplied = (_, _) => { };

        // ReSharper disable once InconsistentNaming
        private static readonly Dictionary<int, InventoryData> InventoryByActivityId = new();

        public static IInventoryItemReadonly GetInventoryItem(int activityId, int itemId)
        {
            // Looking an item up also creates it, and it keeps default parameters until
            // InitInventoryItem runs.
            return GetOrAddInventoryItem(activityId, itemId);
        }
        public static void InitInventoryItem(int activityId, int itemId, InventoryItemParamsData itemParams)
        {
            GetOrAddInventoryItem(activityId, itemId).Init(itemParams);
        }
        public static void ApplyInventoryItem(int activityId, int itemId)
        {
            GetOrAddInventoryItem(activityId, itemId).Apply();
            // Raised after Apply, so handlers already see the reduced count.
            OnInventoryItemApplied(activityId, itemId);
        }
        private static InventoryItemData GetOrAddInventoryItem(int activityId, int itemId)
        {
            return GetInventory(activityId).GetItem(itemId);
        }
        private static InventoryData GetInventory(int activityId)
        {
            return InventoryByActivityId.GetOrAddNew(activityId);
        }
    }
}
