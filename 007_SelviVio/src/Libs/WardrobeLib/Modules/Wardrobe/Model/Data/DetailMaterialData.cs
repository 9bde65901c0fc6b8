using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;
using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// A detail layer drawn over the main materials whose detail kind is _detailApplying.
	/// </summary>
	[Serializable]
	public class DetailMaterialData : BaseMaterialData
	{
		public DetailApplyingKind _detailApplying;
		public Vector4 _detailFactors;
		public Vector3 _detailNormal;
		public BlendingKind _blendingKind;
	}
}
