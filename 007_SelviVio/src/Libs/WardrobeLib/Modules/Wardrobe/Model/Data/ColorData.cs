using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	/// <summary>
	/// One colour slot of a material. The defaults (white, offset 0, scale 1) leave the colour as a
	/// missing slot would.
	/// </summary>
	[Serializable]
	public class ColorData
	{
		public ColorApplyingKind _kind;
		public Color _colorDefault = Color.white;
		public float _colorOffset;
		public float _colorScale = 1f;
	}
}
