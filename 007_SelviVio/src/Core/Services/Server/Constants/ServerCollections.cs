/*
 * Server collection names, one string each, used as written. Accounts has the same text,
 * "accounts", as ServerFolders.Accounts, but the two constants are separate, so changing one does
 * not change the other.
 */
namespace SelviVio.Core.Services.Server.Constants
{
	public static class ServerCollections
	{
		public const string Accounts = "accounts";
		public const string AccountsEvents = "accountsEvents";
		public const string Events = "events";
		public const string EventsRelated = "eventsRelated";
		public const string Activities = "activities";
		public const string Users = "users";
		public const string Shared = "shared";
		public const string Data = "data";
		public const string Ids = "ids";
		public const string Used = "used";
		public const string Map = "map";
		public const string Timestamps = "timestamps";
		public const string FbAvatarUrls = "fbAvatarUrls";
		public const string SignInTimestamps = "signInTimestamps";
	}
}
