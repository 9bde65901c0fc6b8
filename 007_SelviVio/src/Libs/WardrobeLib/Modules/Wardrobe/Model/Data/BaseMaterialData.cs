using System;
using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// What a main material and a detail layer share: colouring, textures and surface scales.
	/// </summary>
	[Serializable]
	public class BaseMaterialData
	{
		public ColoringKind _coloringKind;
		public ColorData[] _colorsData = Array.Empty<ColorData>();
		public TexturesData _textures = new TexturesData();
		public Vector2 _textureScale = Vector2.one;
		public Vector2 _textureOffset;
		public bool _useHighlightsAndReflections;
		public float _metallicScale = 1f;
		public float _smoothnessScale = 1f;
		public float _emissionScale = 1f;
	}
}
