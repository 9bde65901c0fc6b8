namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations
{
	/// <summary>
	/// Where a colour slot takes its colour from. The order matters (WardrobeUtil.IsCustom/IsSpecial):
	/// Custom1 to Custom3 are set per part, every kind after Custom3 is shared by the whole avatar,
	/// and None gives plain white.
	/// </summary>
	public enum ColorApplyingKind
	{
		None,
		Custom1,
		Custom2,
		Custom3,
		Skin,
		Lips,
		Eyes,
		Brows,
		Lashes
	}
}
