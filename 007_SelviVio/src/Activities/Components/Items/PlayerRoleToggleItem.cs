/*
 * Toggle that adds or removes one player role bit in a user's role mask. It sends the new mask to
 * that user as a hidden private chat command.
 */
using SelviVio.Core.Components.Items;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Components.Items
{
	public class PlayerRoleToggleItem : BasePlayerToggleItem, IWithEnumAttributes
	{
		[PlayerRoleEnum]
		[SerializeField] private int _requestedPlayerRoleId;

		protected override void HandleValueChanged(bool value)
		{
			var userId = GetUserId();
			var oldPlayerRolesMask = UsersModel.GetPlayerRoleMask(userId);
			var maskIndex = _requestedPlayerRoleId;
			var newPlayerRolesMask = value ? BitMaskUtil.Add(oldPlayerRolesMask, maskIndex) : BitMaskUtil.Remove(oldPlayerRolesMask, maskIndex);
			
			// Nothing is sent when the role is already in the requested state. For example, adding
			// a bit that is already set leaves the mask equal.
			if (newPlayerRolesMask != oldPlayerRolesMask)
			{
				var playerRoleCommandData = new PlayerRoleCommandData { UserId = userId, PlayerRolesMask = newPlayerRolesMask };
				ChatService.SendHiddenPrivate(userId, playerRoleCommandData);
			}
		}
	}
}
