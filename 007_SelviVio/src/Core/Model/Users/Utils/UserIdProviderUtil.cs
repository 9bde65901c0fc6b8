/*
 * Resolves which user id a Unity component acts for. It either uses one shared provider that reads
 * UsersModel.CurrentUserId on every call, or finds an IUserIdProvider on the GameObject or one of
 * its parents. Provide caches that parent lookup in UserIdProviderData.Provider, so
 * GetComponentInParent is repeated only while the field is still null.
 */
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Model.Users.Interfaces;
using UnityEngine;

namespace SelviVio.Core.Model.Users.Utils
{
	public static class UserIdProviderUtil
	{
		public static void InitUserIdProviderIfNotYet(ref IUserIdProvider provider, GameObject gameObject,
			UserIdProviderMode mode)
		{
			// An existing provider is kept, so repeated calls cost only this null check.
			if (provider != null) return;

			provider = InitUserIdProviderFor(gameObject, mode);
		}

		public static IUserIdProvider InitUserIdProviderFor(GameObject gameObject, UserIdProviderMode mode)
			=> mode switch
			{
				UserIdProviderMode.UseCurrentUserId => DefaultUserIdProvider,
				_ => gameObject.GetComponentInParent<IUserIdProvider>()
			};


		/// <summary>
		/// An unrecognised mode gives 0. UseProviderInParent needs an IUserIdProvider somewhere in
		/// the hierarchy; if there is none, GetOrInit returns null and reading UserId throws.
		/// </summary>
		public static int Provide(UserIdProviderData data, GameObject go)
			=> data._mode switch
			{
				UserIdProviderData.Mode.UseCurrentUserId => UsersModel.CurrentUserId, 
				UserIdProviderData.Mode.UseProviderInParent => GetOrInit(data, go).UserId,
				_ => 0
			};

		private static IUserIdProvider GetOrInit(UserIdProviderData data, GameObject go) 
		{
			// The ref alias writes the found provider straight into the data's field, which serves
			// as the cache.
			ref var provider = ref data.Provider;
			if (provider == null)
				provider = go.GetComponentInParent<IUserIdProvider>();
			
			return data.Provider;
		}

		#region Default User Id Provider
		
		private static readonly LocalUserIdProvider DefaultUserIdProvider = new();

		private class LocalUserIdProvider : IUserIdProvider
		{
			int IUserIdProvider.UserId => UsersModel.CurrentUserId;
		}

		#endregion Default User Id Provider
	}
}
