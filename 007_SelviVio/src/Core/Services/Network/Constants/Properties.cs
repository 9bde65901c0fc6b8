/*
 * Two short string prefixes, "sr" and "ss", for network properties.
 */
namespace SelviVio.Core.Services.Network.Constants
{
	public static class Properties
	{
		public const string ServerPrefix = "sr";
		public const string SessionPrefix = "ss";
	}
}
