/*
 * Condition that holds when the provided user has at least one of the serialized role ids. It
 * re-evaluates whenever role data arrives for that same user.
 */
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Core.Components.Conditions
{
    public class AnyPlayerRoleCondition : BaseUserCondition, IWithEnumAttributes
    {
        /// <summary>
        /// Role ids picked from the player role enum in the inspector. The check passes when the
        /// user holds any one of them.
        /// </summary>
        [PlayerRoleEnum]
        [SerializeField] List<int> _ids = new();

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
            return UsersModel.HasAnyPlayerRole(UserIdProvider.UserId, _ids);
        }

        private void PlayerRoleHandler(PlayerRoleData data)
        {
            // Role updates for other users are ignored, which avoids needless re-evaluation.
            if (UserIdProvider.UserId == data.UserId)
                UpdateStateImpl();
        }
    }
}
