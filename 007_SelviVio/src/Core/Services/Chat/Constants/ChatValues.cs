/*
 * Chat numbers: history size, how many old messages to remove, a per-client message limit, and the
 * subscribe interval.
 */
namespace SelviVio.Core.Services.Chat.Constants
{
	public static class ChatValues
	{
		public const int VisibleNumHistory = 20;
		public const int NumOldMessagesToRemove = 10;
		public const int ChatClientMessageLimit = 1;
		public const float SubscribeInterval = 0.1f;
	}
}
