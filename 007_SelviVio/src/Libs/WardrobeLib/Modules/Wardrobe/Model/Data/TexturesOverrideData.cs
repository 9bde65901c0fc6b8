using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// Textures that replace those of every material whose override kind is _kind.
	/// </summary>
	[Serializable]
	public class TexturesOverrideData
	{
		public TexturesOverrideKind _kind;
		public TexturesData _textures = new TexturesData();
	}
}
