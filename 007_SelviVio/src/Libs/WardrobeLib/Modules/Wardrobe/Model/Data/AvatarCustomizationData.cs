/*
 * Stores an avatar's customization choices as a prefab index, part indices, blend shape weights
 * and color arrays, all empty by default.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	public class AvatarCustomizationData
	{
		/// <summary>
		/// True only while PartsIndices is empty, so assigning any part index turns it off.
		/// </summary>
		public bool UseCustomPrefab => PartsIndices.Length == 0;

		public int PrefabIndex { get; set; }
		public short[] PartsIndices { get; set; } = Array.Empty<short>();
		public float[] BlendShapes { get; set; } = Array.Empty<float>();
		public Color[] CustomColors { get; set; } = Array.Empty<Color>();
		public Color[] SpecialColors { get; set; } = Array.Empty<Color>();
	}
}
