namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations
{
	/// <summary>
	/// Which detail a material takes. The order matters (WardrobeUtil.IsCustom/IsSpecial): Custom1 to
	/// Custom3 are set per part, every kind after Custom3 is shared by the whole avatar, and None
	/// takes no detail.
	/// </summary>
	public enum DetailApplyingKind
	{
		None,
		Custom1,
		Custom2,
		Custom3,
		Skin,
		Head
	}
}
