/*
 * Picked per main material through MainMaterialData._detailSets, where None is the default.
 */
namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations
{
	public enum DetailSets
	{
		None,
		Set1
	}
}
