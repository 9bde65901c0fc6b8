/*
 * Tracks one item whose count refills over time and derives every value from Time.time on each
 * read. One item is produced per _productionDuration seconds since the production start, up to
 * _maxNum, and a cooldown gates each use. Apply consumes one item: if the item was full, it
 * restarts production, and if it was the last one, it delays the cooldown start until the next
 * item finishes.
 */
using SelviVio.Activities.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Activities.Model.Data.Inventory
{
    public class InventoryItemData : IInventoryItemReadonly
    {
        private InventoryItemParamsData _itemParams = new ();
        private float _startCanApplyTime;
        private float _startProductionTime;
        private int _numStocks;

        public int MaxNum => _itemParams._maxNum;
        public int CurrentNum => _numStocks + NumProduced;
        public float ProductionProgress => IsMaxNumNow ? 1 : NonClampedProduction % 1;
        public float CanApplyProgress => Mathf.Clamp01((Time.time - _startCanApplyTime) / _itemParams._canApplyDuration);
        public bool CanApply => CanApplyProgress >= 1;

        private float NonClampedProduction => (Time.time - _startProductionTime) / _itemParams._productionDuration;
        /// <summary>
        /// Apply can drive _numStocks below zero, and produced items offset it, so stocks of -1
        /// after 2 full cycles give CurrentNum 1.
        /// </summary>
        private int NumProduced => Mathf.Min((int)NonClampedProduction, MaxNum - _numStocks);
        private bool IsMaxNumNow => CurrentNum == MaxNum;

        public void Init(InventoryItemParamsData itemParams)
        {
            _itemParams = itemParams;
            UpdateProduction(_itemParams._startNum);
            UpdateStartCanApplyTime(_itemParams._startNum == 0);
        }
        public void Apply()
        {
            bool wasMax = IsMaxNumNow;
            bool wasLast = CurrentNum == 1;
            _numStocks--;
            UpdateProductionIfNeed(wasMax);
            UpdateStartCanApplyTime(wasLast);
        }

        private void UpdateStartCanApplyTime(bool wasLast)
        {
            // Example: progress 0.25 with a 2 second duration delays the start by 1.5 s, so with a
            // 0.5 s cooldown the next use becomes possible 2 s later.
            _startCanApplyTime = Time.time + (wasLast ? _itemParams._productionDuration * (1 - ProductionProgress) : 0);
        }
        private void UpdateProductionIfNeed(bool wasMax)
        {
            if (wasMax)
            {
                // Restarting the timer here keeps time spent at the cap from counting, so the
                // freed slot refills only after a full duration.
                UpdateProduction(MaxNum - 1);
            }
        }
        private void UpdateProduction(int numStocks)
        {
            _numStocks = numStocks;
            _startProductionTime = Time.time;
        }
    }
}
