/*
 * Shared UI strings; SpriteFormat and ProgressFormat are format strings that each take one
 * argument.
 */
namespace SelviVio.App.Constants
{
	public static class Strings
	{
		public const string SpriteFormat = "<sprite={0}>";
		public const string ProgressFormat = "{0} %";
		public const string Sending = "Sending...";
		public const string SuccessfullySent = "Successfully sent!";
	}
}
