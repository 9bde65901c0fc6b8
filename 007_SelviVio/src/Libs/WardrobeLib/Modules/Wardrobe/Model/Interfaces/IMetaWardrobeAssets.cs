using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces
{
	/// <summary>
	/// The hierarchy of wardrobe items that the catalogue is built from.
	/// </summary>
	public interface IMetaWardrobeAssets
	{
		Transform Transform { get; }

		/// <summary>
		/// Rebuilds the catalogue from the items found under Transform.
		/// </summary>
		void UpdateCharacterAssets();
	}
}
