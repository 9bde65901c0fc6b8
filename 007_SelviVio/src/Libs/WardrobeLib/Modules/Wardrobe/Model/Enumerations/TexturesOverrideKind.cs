namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations
{
	/// <summary>
	/// Which texture override set a material takes; None keeps its own textures.
	/// </summary>
	public enum TexturesOverrideKind
	{
		None,
		BrowsAndLashes
	}
}
