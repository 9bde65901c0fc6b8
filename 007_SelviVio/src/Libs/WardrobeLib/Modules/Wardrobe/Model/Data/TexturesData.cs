using System;
using UnityEngine.AddressableAssets;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// A slot left null has no texture (an override set then falls back to the original).
	/// </summary>
	[Serializable]
	public class TexturesData
	{
		public AssetReferenceTexture2D _albedo;
		public AssetReferenceTexture2D _normal;
		public AssetReferenceTexture2D _universal;
	}
}
