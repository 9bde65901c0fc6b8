/*
 * Serializable catalogue data made of avatar prefab arrays plus one typed list per wardrobe
 * category, with each element built from the nested item classes. Every item carries an int id
 * through BaseItemData. Part items add mesh data with per-LOD meshes and material slots, while
 * details, eyes, lips, noses and texture overrides each hold only the one payload their category
 * needs. All collections and nested objects start non-null and empty, so a fresh instance can be
 * walked without null checks.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;
using System.Collections.Generic;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// The wardrobe catalogue: the whole avatar prefabs, and the parts and additions an avatar can be
	/// assembled from.
	/// </summary>
	[Serializable]
	public class WardrobeAssetsData
	{
		#region Classes

		/// <summary>
		/// _wasInit turns true once the item has set up its data, so defaults are applied only once.
		/// </summary>
		[Serializable]
		public class BaseItemData
		{
			/// <summary>
			/// Nothing in this class assigns or compares ids; each one is whatever value was
			/// serialized.
			/// </summary>
			public int _id;
			public bool _wasInit;
		}

		/// <summary>
		/// The seven part classes below add no members and differ only by type, so a list such as
		/// _heads accepts HeadItemData and nothing else.
		/// </summary>
		[Serializable]
		public class BasePartItemData : BaseItemData
		{
			/// <summary>
			/// Starts as a new MeshData, whose arrays are empty rather than null.
			/// </summary>
			public MeshData _meshData = new MeshData();
			/// <summary>
			/// The detail id for each main material slot, 0 where the slot has no detail.
			/// </summary>
			public int[] _defaultDetailIds = Array.Empty<int>();
		}

		[Serializable]
		public class ArmsItemData : BasePartItemData {}

		[Serializable]
		public class ClothesItemData : BasePartItemData {}

		[Serializable]
		public class FullBodyItemData : BasePartItemData {}

		[Serializable]
		public class HaircutItemData : BasePartItemData {}

		[Serializable]
		public class HeadItemData : BasePartItemData {}

		[Serializable]
		public class LegsItemData : BasePartItemData {}

		[Serializable]
		public class TorsoItemData : BasePartItemData {}

		/// <summary>
		/// A detail has no mesh; its only payload is one detail layer.
		/// </summary>
		[Serializable]
		public class DetailItemData : BaseItemData
		{
			public DetailMaterialData _detailMaterialData = new DetailMaterialData();
		}

		[Serializable]
		public class EyesItemData : BaseItemData
		{
			public ColorData _colorData = new ColorData();
		}

		[Serializable]
		public class LipsItemData : BaseItemData
		{
			public ColorData _colorData = new ColorData();
		}

		[Serializable]
		public class BlendShapeData
		{
			public BlendShapesKind _kind;
			public float _value;
		}

		[Serializable]
		public class NoseItemData : BaseItemData
		{
			public BlendShapeData[] _blendShapesData = Array.Empty<BlendShapeData>();
		}

		[Serializable]
		public class TexturesOverrideItemData : BaseItemData
		{
			public TexturesOverrideData _texturesOverrideData = new TexturesOverrideData();
		}

		#endregion

		#region Fields

		public AvatarPrefabHolder[] _avatarPrefabs = Array.Empty<AvatarPrefabHolder>();
		public AvatarPrefabHolder[] _customAvatarPrefabs = Array.Empty<AvatarPrefabHolder>();

		public List<ClothesItemData> _clothes = new List<ClothesItemData>();
		public List<HaircutItemData> _haircuts = new List<HaircutItemData>();
		public List<DetailItemData> _details = new List<DetailItemData>();
		public List<EyesItemData> _eyes = new List<EyesItemData>();
		/// <summary>
		/// Brows and lashes have no mesh of their own: each entry is a texture override set, unlike
		/// the part lists.
		/// </summary>
		public List<TexturesOverrideItemData> _browsLashes = new List<TexturesOverrideItemData>();
		public List<NoseItemData> _noses = new List<NoseItemData>();
		public List<LipsItemData> _lips = new List<LipsItemData>();
		public List<HeadItemData> _heads = new List<HeadItemData>();
		public List<ArmsItemData> _arms = new List<ArmsItemData>();
		public List<TorsoItemData> _torsos = new List<TorsoItemData>();
		public List<LegsItemData> _legs = new List<LegsItemData>();
		public List<FullBodyItemData> _fullBodies = new List<FullBodyItemData>();

		#endregion
	}
}
