/*
 * Chat channel name prefixes built by appending dot-separated suffixes to a parent prefix, so
 * names form a tree: every visible prefix starts with VisiblePrefix, and every other prefix starts
 * with HiddenPrefix. For example, VolatileActivityPrefix is HiddenPrefix, then ".v", then ".a".
 */
namespace SelviVio.Core.Services.Chat.Constants
{
	public static class ChannelNames
	{
		public const string VisiblePrefix = ".vsb";
		public const string VisiblePermanentPrefix = VisiblePrefix + ".p";
		public const string VisibleSpecialPrefix = VisiblePrefix + ".s";
		public const string VisibleUsersPrefix = VisiblePrefix + ".u";
		// delimiter for ShownName
		public const string ShownNameMarker = ".shn:";

		public const string HiddenPrefix = ".hdn";

		public const string VolatilePrefix = HiddenPrefix + ".v";
		/// <summary>
		/// Private, so only the shared and activity prefixes built from it are visible outside the
		/// class; the same holds for SessionPrefix below.
		/// </summary>
		private const string ServerPrefix = HiddenPrefix + ".sr";
		public const string ServerSharedPrefix = ServerPrefix + ".sh";
		public const string ServerActivityPrefix = ServerPrefix + ".a";
		private const string SessionPrefix = HiddenPrefix + ".ss";
		public const string SessionSharedPrefix = SessionPrefix + ".sh";
		public const string SessionActivityPrefix = SessionPrefix + ".a";
		public const string VolatileActivityPrefix = VolatilePrefix + ".a";
		public const string VolatileNearbyRoomsPrefix = VolatilePrefix + ".nr";
		public const string VolatileRoomPrefix = VolatilePrefix + ".r";
		public const string VolatileSharedName = VolatilePrefix + ".sh";
	}
}
