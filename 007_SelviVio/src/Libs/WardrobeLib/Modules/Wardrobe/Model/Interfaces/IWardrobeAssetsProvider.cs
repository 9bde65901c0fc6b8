/*
 * Exposes the WardrobeAssetsData catalogue through one read-only property.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces
{
	public interface IWardrobeAssetsProvider
	{
		WardrobeAssetsData WardrobeAssets { get; }
	}
}
