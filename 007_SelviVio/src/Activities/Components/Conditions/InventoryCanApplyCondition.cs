/*
 * Condition that holds while inventory item _itemId of this activity can be applied. It is polled
 * on every update loop tick rather than driven by events.
 */
using SelviVio.Activities.Model;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Activities.Components.Conditions
{
    public class InventoryCanApplyCondition : BaseActivityCondition, IUpdateLooped
    {
        [SerializeField] private int _itemId;

        void IUpdateLooped.ProcessUpdate()
        {
            UpdateStateImpl();
        }

        /// <summary>
        /// Left empty because polling in ProcessUpdate takes the place of event subscriptions.
        /// </summary>
        protected override void AddHandlersImpl()
        {
        }

        protected override void RemoveHandlersImpl()
        {
        }

        protected override bool IsConditionRespected()
        {
            return InventoryModel.GetInventoryItem(ActivityId, _itemId).CanApply;
        }

        /// <summary>
        /// Registration with the player loop follows the enabled state, so polling stops while
        /// disabled.
        /// </summary>
        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
    }
}
