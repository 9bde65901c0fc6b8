/*
 * Serializable choice of how a component finds its user id. Provider caches the provider found in
 * the parent hierarchy and is kept out of serialization.
 */
using System;
using SelviVio.Core.Model.Users.Interfaces;

namespace SelviVio.Core.Model.Users.Data
{
	[Serializable]
	public class UserIdProviderData
	{
		public enum Mode
		{
			UseCurrentUserId,
			UseProviderInParent
		}

		public Mode _mode;
		[NonSerialized] public IUserIdProvider Provider;
	}
}
