/*
 * Condition that holds when the user's sanction status equals the serialized flag. This lets one
 * component require either being under sanctions or not being under them.
 */
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using UnityEngine;

namespace SelviVio.Core.Components.Conditions
{

    public class SanctionsCondition : BaseUserCondition
    {
        [SerializeField] bool _isUnderSanctions;

        protected override void AddHandlersImpl()
        {
            SharedModel.DataEvents.AddHandler<SanctionsData>(SanctionsHandler);
        }

        protected override void RemoveHandlersImpl()
        {
            SharedModel.DataEvents.RemoveHandler<SanctionsData>(SanctionsHandler);
        }

        protected override bool IsConditionRespected()
        {
            return _isUnderSanctions == SharedModel.IsUnderSanctions(UserIdProvider.UserId);
        }

        private void SanctionsHandler(SanctionsData a)
        {
            // Any sanctions update triggers re-evaluation, whichever user it concerns.
            UpdateStateImpl();
        }
    }
}
