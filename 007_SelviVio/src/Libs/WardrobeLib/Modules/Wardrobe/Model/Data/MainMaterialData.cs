using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;
using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// One material slot of a part's mesh, with the detail and texture override it takes.
	/// </summary>
	[Serializable]
	public class MainMaterialData : BaseMaterialData
	{
		public RenderKind _renderKind;
		public DetailApplyingKind _detailApplying;
		public DetailSets _detailSets;
		public TexturesOverrideKind _texturesOverrideKind;
		public float _mixForBlurB2F;
		public float _alphaCutoff = 0.5f;
		public bool _useAdditiveBlending;
		public float _linearDepthOffset;
		public float _occlusionStrength = 1f;
		public bool _useUv2ForDetails;
	}
}
