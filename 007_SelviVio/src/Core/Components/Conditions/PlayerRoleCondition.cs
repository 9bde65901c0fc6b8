/*
 * Condition that holds when the provided user has the single role id set in the inspector, and
 * re-evaluates on role changes for that user. The requested id is also exposed read-only to other
 * code.
 */
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Core.Components.Conditions
{
    public class PlayerRoleCondition : BaseUserCondition, IWithEnumAttributes
    {
        public int RequestedPlayerRoleId => _requestedPlayerRoleId;

        [PlayerRoleEnum]
        [SerializeField] private int _requestedPlayerRoleId = 0;

        protected override void AddHandlersImpl() 
        {
            UsersModel.DataEvents.AddHandler<PlayerRoleData>(PlayerRoleHandler);
        }

        protected override void RemoveHandlersImpl()
        {
            UsersModel.DataEvents.RemoveHandler<PlayerRoleData>(PlayerRoleHandler);
        }

        protected override bool IsConditionRespected()
        {
            return UsersModel.HasPlayerRole(UserIdProvider.UserId, _requestedPlayerRoleId);
        }

        /// <summary>
        /// Only role data for the provider's user triggers re-evaluation. For example, an update
        /// for user 7 is ignored while the provider reports user 3.
        /// </summary>
        private void PlayerRoleHandler(PlayerRoleData data)
        {
            if (UserIdProvider.UserId == data.UserId)
                UpdateStateImpl();
        }
    }
}
