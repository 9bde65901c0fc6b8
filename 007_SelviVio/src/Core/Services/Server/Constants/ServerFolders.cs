/*
 * Server folder name for accounts, the same text as ServerCollections.Accounts.
 */
namespace SelviVio.Core.Services.Server.Constants
{
	public static class ServerFolders
	{
		public const string Accounts = "accounts";
	}
}
