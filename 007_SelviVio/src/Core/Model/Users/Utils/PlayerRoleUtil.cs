/*
 * Tests role ids against a long bit mask through BitMaskUtil, treating role id 0 as always held.
 * HasAllPlayerRoles returns true for an empty list, while HasAnyPlayerRole returns false.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Model.Users.Utils
{
	public static class PlayerRoleUtil
	{
		public static bool HasPlayerRole(int id, long mask) => id == 0 || BitMaskUtil.Contains(mask, id);

		public static bool HasAllPlayerRoles(List<int> ids, long mask) =>
			ids.Count == 0 || ids.TrueForAll(id => HasPlayerRole(id, mask));

		public static bool HasAnyPlayerRole(List<int> ids, long mask) => ids.Exists(id => HasPlayerRole(id, mask));
	}
}
