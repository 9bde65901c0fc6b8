using System;
using UnityEngine.AddressableAssets;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// A part's meshes, one per LOD (index 0 is the most detailed), and its material slots.
	/// </summary>
	[Serializable]
	public class MeshData
	{
		public AssetReference[] _lodMeshes = Array.Empty<AssetReference>();
		public MainMaterialData[] _mainMaterialsData = Array.Empty<MainMaterialData>();
	}
}
