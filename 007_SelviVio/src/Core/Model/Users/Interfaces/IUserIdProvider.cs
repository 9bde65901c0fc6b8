/*
 * Exposes a single read-only integer user id.
 */
namespace SelviVio.Core.Model.Users.Interfaces
{
	public interface IUserIdProvider
	{
		int UserId { get; }
	}
}
