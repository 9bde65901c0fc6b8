/*
 * Serialized tuning for one inventory item: starting count, cap, seconds per produced item and
 * cooldown seconds between uses, all consumed by InventoryItemData.Init.
 */
using System;
using UnityEngine;

namespace SelviVio.Activities.Model.Data.Inventory
{
    [Serializable]
    public class InventoryItemParamsData
    {
        [SerializeField] public int _startNum;
        [SerializeField] public int _maxNum = 10;
        [SerializeField] public float _productionDuration = 2;
        [SerializeField] public float _canApplyDuration = 0.5f;
    }
}
