/*
 * Shader keyword string for the detail maps variant, used as given.
 */
namespace SelviVio.Core.Constants
{
	public static class ShadersKeywords
	{
		public const string DetailMaps = "_DETAIL_MULX2";
	}
}
