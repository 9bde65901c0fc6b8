/*
 * Holds one activity's inventory items keyed by item id; GetItem fetches them through GetOrAddNew,
 * and InventoryModel uses it for both reads and writes.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Model.Data.Inventory
{
    public class InventoryData
    {
        private readonly Dictionary<int, InventoryItemData> _itemById = new ();

        public InventoryItemData GetItem(int itemId)
        {
            return _itemById.GetOrAddNew(itemId);
        }
    }
}
