/*
 * Server failure kinds; Unknown is 0, so a default value reads as Unknown.
 */
namespace SelviVio.Core.Services.Server.Model.Enumerations
{
	public enum ServerFailKind
	{
		Unknown = 0,

		ResultIsNull = 1,
		Unavailable = 2,
		PermissionDenied = 3,
		InvalidEmail = 4,
		UserNotFound = 5,
		EmailAlreadyInUse = 6,
		RequiresRecentLogin = 7,
		WrongPassword = 8
	}
}
