/*
 * Server field name strings; each value is exactly the name of its constant.
 */
namespace SelviVio.Core.Services.Server.Constants
{
	public static class ServerFields
	{
		public const string IsActual = "IsActual";
		public const string IsPrivate = "IsPrivate";
		public const string Id = "Id";
		public const string Time = "Time";
		public const string AvatarUrl = "AvatarUrl";
	}
}
