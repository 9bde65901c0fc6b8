namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations
{
	/// <summary>
	/// The names are the blend shape names on the avatar meshes, so they must not be renamed.
	/// </summary>
	public enum BlendShapesKind
	{
		NoseWidth,
		NoseLength,
		NoseHeight
	}
}
