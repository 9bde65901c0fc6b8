/*
 * Collects what an assembled avatar needs for rendering: per-part meshes with their own color and
 * detail overrides, plus avatar-wide blend shapes, texture overrides, special colors and special
 * details. Parts must be added with AddPart before the id-based setters can reach them, because
 * those setters look the part up by the id AddPart stored and do nothing when none is found.
 * Detail colors likewise need their detail set first, and setting a detail again builds a fresh
 * DetailData that drops earlier colors. Readers see everything through read-only views of the
 * internal collections, and Clear resets all of them together.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Utils;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
	public class AvatarVisualizationData
	{
		#region Classes

		/// <summary>
		/// One added part: its mesh plus color and detail overrides keyed by kind, where setting a
		/// kind again overwrites the previous value.
		/// </summary>
		public class PartData
		{
			public MeshData MeshData { get; }
			public IReadOnlyDictionary<ColorApplyingKind, Color> CustomColorByKind => _customColorByKind;
			public IReadOnlyDictionary<DetailApplyingKind, DetailData> CustomDetailByKind => _customDetailByKind;

			private readonly Dictionary<ColorApplyingKind, Color> _customColorByKind = new Dictionary<ColorApplyingKind, Color>();
			private readonly Dictionary<DetailApplyingKind, DetailData> _customDetailByKind = new Dictionary<DetailApplyingKind, DetailData>();

			public PartData(MeshData meshData)
			{
				MeshData = meshData;
			}

			public void SetCustomColor(ColorApplyingKind kind, Color color)
			{
				_customColorByKind[kind] = color;
			}

			public void SetCustomDetail(DetailApplyingKind kind, DetailMaterialData data)
			{
				// Wraps the material in a new DetailData, so re-setting a kind discards any detail
				// colors set on the old one.
				_customDetailByKind[kind] = new DetailData(data);
			}
		}

		/// <summary>
		/// A detail material together with the colors that override it, keyed by color kind.
		/// </summary>
		public class DetailData
		{
			public DetailMaterialData DetailMaterialData { get; }

			public IReadOnlyDictionary<ColorApplyingKind, Color> DetailCustomColorByKind => _detailCustomColorByKind;
			private readonly Dictionary<ColorApplyingKind, Color> _detailCustomColorByKind = new Dictionary<ColorApplyingKind, Color>();

			public DetailData(DetailMaterialData materialData)
			{
				DetailMaterialData = materialData;
			}

			public void SetCustomColor(ColorApplyingKind kind, Color color)
			{
				_detailCustomColorByKind[kind] = color;
			}
		}

		#endregion

		#region Properties

		public IReadOnlyDictionary<string, float> BlendShapeValueByName => _blendShapeValueByName;
		public IReadOnlyDictionary<TexturesOverrideKind, TexturesData> TexturesOverrideByKind => _texturesOverrideByKind;
		public IReadOnlyDictionary<ColorApplyingKind, Color> SpecialColorByKind => _specialColorByKind;
		public IReadOnlyDictionary<DetailApplyingKind, DetailData> SpecialDetailByKind => _specialDetailByKind;
		public IReadOnlyList<PartData> Parts => _parts;

		#endregion

		#region Fields

		private readonly Dictionary<string, float> _blendShapeValueByName = new Dictionary<string, float>();
		private readonly Dictionary<TexturesOverrideKind, TexturesData> _texturesOverrideByKind = new Dictionary<TexturesOverrideKind, TexturesData>();
		private readonly Dictionary<ColorApplyingKind, Color> _specialColorByKind = new Dictionary<ColorApplyingKind, Color>();
		private readonly Dictionary<DetailApplyingKind, DetailData> _specialDetailByKind = new Dictionary<DetailApplyingKind, DetailData>();
		private readonly List<PartData> _parts = new List<PartData>();
		/// <summary>
		/// Maps part id to the same PartData objects held in _parts, and is used only by the
		/// id-based setters.
		/// </summary>
		private readonly Dictionary<int, PartData> _partById = new Dictionary<int, PartData>();

		#endregion

		#region Public

		public void Clear()
		{
			_parts.Clear();
			_partById.Clear();
			_blendShapeValueByName.Clear();
			_texturesOverrideByKind.Clear();
			_specialColorByKind.Clear();
			_specialDetailByKind.Clear();
		}

		public void SetBlendShape(BlendShapesKind kind, float value)
		{
			// Keyed by the enum member's name string, so readers must look values up by that text
			// rather than by the enum.
			_blendShapeValueByName[kind.ToString()] = value;
		}

		public void AddTexturesOverride(TexturesOverrideData data)
		{
			// A later override of the same kind replaces the earlier texture set.
			_texturesOverrideByKind[data._kind] = data._textures;
		}

		public void SetSpecialColor(ColorApplyingKind kind, Color color)
		{
			_specialColorByKind[kind] = color;
		}

		public void SetSpecialColor(ColorData data)
		{
			// Only the default color of the ColorData is applied.
			SetSpecialColor(data._kind, data._colorDefault);
		}

		public void SetSpecialDetail(DetailApplyingKind kind, DetailMaterialData data)
		{
			_specialDetailByKind[kind] = new DetailData(data);
		}

		public void SetSpecialDetailColor(DetailApplyingKind kind, ColorApplyingKind customKind, Color color)
		{
			// Ignored unless SetSpecialDetail has already added this detail kind.
			if (_specialDetailByKind.TryGetValue(kind, out DetailData detailData)) detailData.SetCustomColor(customKind, color);
		}

		public void AddPart(WardrobeAssetsData.BasePartItemData part, IEnumerable<DetailMaterialData> details)
		{
			int id = part._id;
			PartData partData = new PartData(part._meshData);
			// A repeated id replaces the lookup entry while both parts stay in Parts, so only the
			// newer one receives id-based edits.
			_partById[id] = partData;
			_parts.Add(partData);
			// Must follow the map insert, since custom details reach the part by looking the id
			// up.
			AddDetails(id, details);
		}

		public void SetCustomColor(int id, ColorApplyingKind kind, Color color)
		{
			// The null-conditional call turns an id with no part into a no-op.
			CollectionsUtil.GetOrNull<int, PartData>(id, _partById)?.SetCustomColor(kind, color);
		}

		public void SetCustomDetail(int id, DetailApplyingKind kind, DetailMaterialData detail)
		{
			CollectionsUtil.GetOrNull<int, PartData>(id, _partById)?.SetCustomDetail(kind, detail);
		}

		public void SetCustomDetailColor(int id, DetailApplyingKind kind, ColorApplyingKind customKind, Color color)
		{
			PartData partData = CollectionsUtil.GetOrNull<int, PartData>(id, _partById);
			if (partData is null) return;
			if (partData.CustomDetailByKind.TryGetValue(kind, out DetailData detailData)) detailData.SetCustomColor(customKind, color);
		}

		#endregion

		#region Non-Public

		private void AddDetails(int id, IEnumerable<DetailMaterialData> details)
		{
			foreach (DetailMaterialData detailMaterialData in details)
			{
				DetailApplyingKind detailApplying = detailMaterialData._detailApplying;
				// Kinds that are neither special nor custom are skipped; special details go to the
				// avatar-wide map, so a later part carrying the same special kind replaces the
				// earlier one.
				if (detailApplying.IsSpecial()) SetSpecialDetail(detailApplying, detailMaterialData);
				else if (detailApplying.IsCustom()) SetCustomDetail(id, detailApplying, detailMaterialData);
			}
		}

		#endregion
	}
}
