/*
 * Two modes for where a user id is taken from.
 */
namespace SelviVio.Core.Model.Users.Enumerations
{
	public enum UserIdProviderMode
	{
		UseCurrentUserId,
		UseProviderInParent
	}
}
