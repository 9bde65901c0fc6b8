/*
 * File name of the stored avatar image, a PNG file.
 */
namespace SelviVio.Core.Services.Server.Constants
{
	public static class ServerFiles
	{
		public const string Avatar = "avatar.png";
	}
}
