/*
 * Configures Unity materials and meshes for an avatar from AvatarVisualizationData, and lists the
 * Addressables keys those assets need. ApplyFor(Material) finds a part's main material data and
 * writes its scalar shader settings. It then applies base coloring, base textures and an optional
 * detail layer. Each step reads colors or textures from per-part, per-detail or avatar-wide maps,
 * chosen by an applying kind. The key collectors use the same texture overrides, detail selection
 * and LOD entries as the apply path, and walk every part of the avatar.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using PrinoNo.AddressablesLib.Model;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Materials.Model.Utils;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Utils {
  public static class WardrobeUtil {
    #region Operaciones públicas
    #region Colores
    /// <summary>
    /// Custom kinds are the numeric range Custom1 through Custom3, so this test depends on those
    /// enum members being declared in order.
    /// </summary>
    public static bool IsCustom(ColorApplyingKind kind) {
      return kind >= ColorApplyingKind.Custom1 && kind <= ColorApplyingKind.Custom3;
    }
    
    /// <summary>
    /// Every kind numerically above Custom3 is special, so kinds below Custom1 are neither custom
    /// nor special.
    /// </summary>
    public static bool IsSpecial(ColorApplyingKind kind) {
      return kind > ColorApplyingKind.Custom3;
    }
    
    /// <summary>
    /// Custom kinds are looked up in customMap and special kinds in specialMap; a missing key falls
    /// back to the entry's _colorDefault. Kinds that are neither yield white rather than the
    /// default. Example: kind Custom2 with default red and no Custom2 key returns red, while a kind
    /// below Custom1 returns white even with a red default.
    /// </summary>
    public static Color GetColor(int                                            index,
                              ColorData[]                                       colorsData,
                              IReadOnlyDictionary<ColorApplyingKind, Color>     customMap,
                              IReadOnlyDictionary<ColorApplyingKind, Color>     specialMap) {
      var                                 colorData   = colorsData.GetOrDefault(index);
      // When GetOrDefault yields no entry, the default becomes white and the kind becomes enum
      // value 0.
      Color                               colorDef    = colorData?._colorDefault ?? Color.white;
      ColorApplyingKind                   kind        = (ColorApplyingKind) (colorData?._kind ?? 0);

      if (IsCustom(kind)) {
        return !customMap.ContainsKey(kind) ? colorDef : customMap[kind];
      } else if(IsSpecial(kind)) {
        return !specialMap.ContainsKey(kind) ? colorDef : specialMap[kind];
      } else {
        return Color.white;
      }
    }
    
    /// <summary>
    /// Offset falls back to 0 when the slot has no entry.
    /// </summary>
    public static float GetColorOffset(int index, ColorData[] colorsData) {
      return colorsData.GetOrDefault(index)?._colorOffset ?? 0f;
    }
    
    /// <summary>
    /// Scale falls back to 1, not 0, when the slot has no entry.
    /// </summary>
    public static float GetColorScale(int index, ColorData[] colorsData) {
      return colorsData.GetOrDefault(index)?._colorScale ?? 1f;
    }
    #endregion

    #region Colores por encima del detalle
    /// <summary>
    /// Same range rule as the ColorApplyingKind overload, applied to detail kinds and declared as
    /// extension methods.
    /// </summary>
    public static bool IsCustom(this DetailApplyingKind kind) {
      return kind >= DetailApplyingKind.Custom1 && kind <= DetailApplyingKind.Custom3;
    }

    public static bool IsSpecial(this DetailApplyingKind kind) {
      return kind > DetailApplyingKind.Custom3;
    }

    /// <summary>
    /// Picks the detail layer for a main material by its _detailApplying kind. Custom kinds come
    /// from the part's CustomDetailByKind, special kinds from the avatar-wide SpecialDetailByKind,
    /// and any other kind gives null. Both ApplyFor and AddTextureKeys call this, so they agree on
    /// which detail is active.
    /// </summary>
    public static AvatarVisualizationData.DetailData GetDetailData(AvatarVisualizationData           data,
                                                                   AvatarVisualizationData.PartData part,
                                                                   MainMaterialData                 material) {
      var applyingKind                                        = material._detailApplying;

      if (IsCustom(applyingKind)) {
        return CollectionsUtil.GetOrNull(applyingKind, part.CustomDetailByKind);
      } else if (IsSpecial(applyingKind)) {
        return CollectionsUtil.GetOrNull(applyingKind, data.SpecialDetailByKind);
      } else {
        return null;
      }
    }
    
    /// <summary>
    /// A detail layer exists only when it has an albedo texture. It counts as full (AllMaps) when it
    /// also has a normal or universal texture.
    /// </summary>
    private static ExtendedDetailKind GetExtendedDetailKind(AvatarVisualizationData.DetailData data) {
      // A null detail, null detail material or null texture set all propagate to a null albedo,
      // and so to None.
      var                               material    = data?.DetailMaterialData?._textures;
      var                               albedo      = material?._albedo;

      if (albedo == null) {
        return ExtendedDetailKind.None;
      } else if (material._normal != null || material._universal != null) {
        return ExtendedDetailKind.AllMaps;
      } else {
        return ExtendedDetailKind.OnlyAlbedo;
      }
    }
    #endregion
    
    /// <summary>
    /// Does nothing when the part or material index finds no data, leaving the material as it was.
    /// Otherwise it writes the scalar settings first, then base coloring, base textures and the
    /// detail layer. The detail data is resolved once and shared by the highlights decision and
    /// ApplyDetailFor.
    /// </summary>
    public static void ApplyFor(Material material, AvatarVisualizationData data, int partIndex, int materialIndex) {
      var partData                              = data.Parts.GetOrDefault(partIndex);
      var materialData                          = partData?.MeshData?._mainMaterialsData.GetOrDefault(materialIndex);

      if (materialData == null) {
        return;
      }
      
      var detailData                            = GetDetailData(data, partData, materialData);
      // Highlights are on if either the main material or its detail layer asks for them.
      var useHighlights                         = GetUseHighlights(materialData, detailData);
      
      material.ChangeMixForBlur(materialData._mixForBlurB2F);
      material.ChangeAlphaCutoff(materialData._alphaCutoff);
      material.ChangeUseAdditiveBlending(materialData._useAdditiveBlending);
      material.ChangeMixForBlur(materialData._mixForBlurB2F);
      material.ChangeLinearDepthOffset(materialData._linearDepthOffset);
      material.ChangeRenderKind(materialData._renderKind);
      material.ChangeHighlightsAndReflections(useHighlights);
      material.ChangeMetallicScale(materialData._metallicScale);
      material.ChangeOcclusionStrength(materialData._occlusionStrength);
      material.ChangeSmoothnessScale(materialData._smoothnessScale);
      material.ChangeEmissionScale(materialData._emissionScale);
      material.ChangeUseUv2ForDetails(materialData._useUv2ForDetails);
      
      ApplyColoringFor(material, data, partData, materialData);
      ApplyTexturesFor(material, data, materialData);
      ApplyDetailFor(material, data, detailData);
    }
    #endregion

    #region Operaciones privadas
    #region Coloring
    /// <summary>
    /// Writes the three base color slots and packs their offsets and scales into x, y and z of a
    /// Vector4 whose w stays 0. Example: if slot 0 has offset 0.2 and scale 2 and slots 1 and 2
    /// have no entries, offsets become (0.2, 0, 0, 0) and scales (2, 1, 1, 0).
    /// </summary>
    private static void ApplyColoringFor(Material material, AvatarVisualizationData data, AvatarVisualizationData.PartData part, BaseMaterialData materialData) {
      var colorsData                            = materialData._colorsData;
      // Custom colors are per part, while special colors are shared by the whole avatar.
      var customColorMap                        = part.CustomColorByKind;
      var specialColorMap                       = data.SpecialColorByKind;
      var colorOffsets                          = Vector4.zero;
      var colorScales                           = Vector4.zero;

      material.ChangeBaseColoring(materialData._coloringKind);
      
      for (var i = 0; i < 3; ++i) {
        var color                               = GetColor(i, colorsData, customColorMap, specialColorMap);

        colorOffsets[i]                         = GetColorOffset(i, colorsData);
        colorScales[i]                          = GetColorScale(i, colorsData);
        
        material.ChangeBaseColor(i, color);
      }

      material.ChangeBaseColorOffsets(colorOffsets);
      material.ChangeBaseColorScales(colorScales);
    }
    #endregion

    #region Texturas
    /// <summary>
    /// The override set is chosen by the material's _texturesOverrideKind and may be null. Each of
    /// the three textures is overridden on its own and falls back to the material's own reference.
    /// Scale and offset always come from the material data, never from the override.
    /// </summary>
    private static void ApplyTexturesFor(Material material, AvatarVisualizationData data, MainMaterialData materialData) {
      var textures                              = materialData._textures;
      var overriden                             = CollectionsUtil.GetOrNull(materialData._texturesOverrideKind, data.TexturesOverrideByKind);
      var textureKey                            = GetTextureKey(textures, overriden, TextureKind.Albedo)?.RuntimeKey;
      var normalKey                             = GetTextureKey(textures, overriden, TextureKind.Normal)?.RuntimeKey;
      var universalKey                          = GetTextureKey(textures, overriden, TextureKind.Universal)?.RuntimeKey;
      
      material.ChangeBaseTextureScale(materialData._textureScale);
      material.ChangeBaseTextureOffset(materialData._textureOffset);
      // A null key reaches GetAsset when neither texture set has that texture.
      material.ChangeBaseTexture(AddressablesModel.GetAsset<Texture2D>(textureKey));
      material.ChangeNormalTexture(AddressablesModel.GetAsset<Texture2D>(normalKey));
      material.ChangeUniversalTexture(AddressablesModel.GetAsset<Texture2D>(universalKey));
    }
    #endregion

    #region Detail
    /// <summary>
    /// The extended detail kind is written on every call, including None. The other detail
    /// properties, colors and textures are written only when detail material data exists and has an
    /// albedo texture; otherwise this call does not touch them.
    /// </summary>
    private static void ApplyDetailFor(Material material, AvatarVisualizationData data, AvatarVisualizationData.DetailData detail) {
      var                                 extendedKind      = GetExtendedDetailKind(detail);
      var                                 detailData        = detail?.DetailMaterialData;

      material.ChangeExtendedDetail(extendedKind);
      
      if(detailData != null && extendedKind != ExtendedDetailKind.None) {
        material.ChangeExtendedDetailFactors(detailData._detailFactors);
        // The detail normal vector is normalized before it is sent to the material.
        material.ChangeExtendedDetailNormal(detailData._detailNormal.normalized);
        material.ChangeExtendedDetailMetallicScale(detailData._metallicScale);
        material.ChangeExtendedDetailSmoothnessScale(detailData._smoothnessScale);
        material.ChangeExtendedDetailEmissionScale(detailData._emissionScale);
        material.ChangeExtendedDetailBlending(detailData._blendingKind);

        ApplyDetailColoringFor(material, data, detail, detailData);
        ApplyDetailTexturesFor(material, detailData);
      }
    }

    /// <summary>
    /// Works like ApplyColoringFor for the detail layer. Custom colors come from the detail's own
    /// DetailCustomColorByKind, while special colors still come from the avatar-wide
    /// SpecialColorByKind shared with base coloring.
    /// </summary>
    private static void ApplyDetailColoringFor(Material material, AvatarVisualizationData data, AvatarVisualizationData.DetailData detail, BaseMaterialData detailData) {
      var colorsData                            = detailData._colorsData;
      var customColorMap                        = detail.DetailCustomColorByKind;
      var specialColorMap                       = data.SpecialColorByKind;
      var colorOffsets                          = Vector4.zero;
      var colorScales                           = Vector4.zero;

      material.ChangeExtendedDetailColoring(detailData._coloringKind);
      
      for (var i = 0; i < 3; ++i) {
        var color                               = GetColor(i, colorsData, customColorMap, specialColorMap);

        colorOffsets[i]                         = GetColorOffset(i, colorsData);
        colorScales[i]                          = GetColorScale(i, colorsData);
        
        material.ChangeExtendedDetailColor(i, color);
      }

      material.ChangeExtendedDetailColorOffsets(colorOffsets);
      material.ChangeExtendedDetailColorScales(colorScales);
    }

    /// <summary>
    /// Detail textures are read straight from the detail material, with no override set as base
    /// textures have. This runs only after albedo was found non-null, but normal and universal may
    /// still be null.
    /// </summary>
    private static void ApplyDetailTexturesFor(Material material, BaseMaterialData detailData) {
      var detailTextures                        = detailData._textures;
      var albedo                                = AddressablesModel.GetAsset<Texture2D>(detailTextures._albedo?.RuntimeKey);
      var normal                                = AddressablesModel.GetAsset<Texture2D>(detailTextures._normal?.RuntimeKey);
      var universal                             = AddressablesModel.GetAsset<Texture2D>(detailTextures._universal?.RuntimeKey);

      material.ChangeExtendedDetailTextureScale(detailData._textureScale);
      material.ChangeExtendedDetailTextureOffset(detailData._textureOffset);
      material.ChangeExtendedDetailTexture(albedo);
      material.ChangeExtendedDetailNormalTexture(normal);
      material.ChangeExtendedDetailUniversalTexture(universal);
    }

    /// <summary>
    /// The main material's flag wins. Otherwise the detail material's flag decides, and a missing
    /// detail or detail material gives false.
    /// </summary>
    private static bool GetUseHighlights(BaseMaterialData material, AvatarVisualizationData.DetailData detail) {
      if(material._useHighlightsAndReflections) {
        return true;
      } 
      
      return detail?.DetailMaterialData?._useHighlightsAndReflections ?? false;
    }
    #endregion
    
    #region Malla
    /// <summary>
    /// Allocates a new list and fills it; the overload below reuses a collection the caller passes
    /// in.
    /// </summary>
    public static List<object> GetMeshKeys(AvatarVisualizationData data, int minLodIndex = 0, int maxLodIndex = int.MaxValue) {
      var                                  keys       = new List<object>();

      GetMeshKeys(keys, data, minLodIndex, maxLodIndex);
      
      return keys;
    }

    /// <summary>
    /// Clears keys before collecting, so afterwards the collection holds only this avatar's keys.
    /// Each part and its MeshData must be non-null here, since AddMeshKeys reads _lodMeshes
    /// directly.
    /// </summary>
    public static void GetMeshKeys(ICollection<object> keys, AvatarVisualizationData data, int minLodIndex = 0, int maxLodIndex = int.MaxValue) {
      keys.Clear();

      foreach(var part in data.Parts) {
        AddMeshKeys(keys, part.MeshData, minLodIndex, maxLodIndex);
      }
    }

    /// <summary>
    /// Clamps the requested LOD range to the array bounds. Example: with three LOD meshes, min -1
    /// and max 10 become 0 and 2, so indexes 0, 1 and 2 are visited. If min exceeds max after
    /// clamping, no key is added.
    /// </summary>
    public static void AddMeshKeys(ICollection<object> keys, MeshData meshData, int minLodIndex = 0, int maxLodIndex = int.MaxValue) {
      var                                 lodMeshes       = meshData._lodMeshes;
      var                                 minIndex        = Mathf.Max(0, minLodIndex);
      var                                 maxIndex        = Mathf.Min(lodMeshes.Length - 1, maxLodIndex);
      
      for(var index = minIndex; index <= maxIndex; ++index) {
        var                               meshKey         = lodMeshes[index]?.RuntimeKey;

        // RuntimeKey is cast to string, so keys are expected to be strings; null and empty keys
        // are skipped.
        if(!string.IsNullOrEmpty((string) meshKey)) {
          keys.AddIfNotContains(meshKey);
        }
      }
    }

    /// <summary>
    /// When the part, mesh data or LOD entry is missing, the filter keeps its current mesh.
    /// </summary>
    public static void ApplyFor(MeshFilter filter, AvatarVisualizationData data, int partIndex, int lodIndex) {
      var meshKey                               = GetMeshKey(data, partIndex, lodIndex);

      if(meshKey != null) {
        filter.sharedMesh                       = AddressablesModel.GetAsset<Mesh>(meshKey);
      }
    }

    /// <summary>
    /// Unlike the MeshFilter overload, the renderer's mesh is always replaced, even when the key is
    /// null. Blend shapes are skipped when the mesh is null; otherwise each weight is set by index
    /// from the shape's name.
    /// </summary>
    public static void ApplyFor(SkinnedMeshRenderer renderer, AvatarVisualizationData data, int partIndex, int lodIndex) {
      var mesh                                  = AddressablesModel.GetAsset<Mesh>(GetMeshKey(data, partIndex, lodIndex));
      var blendShapeCount                       = mesh != null ? mesh.blendShapeCount : 0;

      renderer.sharedMesh                       = mesh;
      
      for(var index = 0; index < blendShapeCount; ++index) {
        var blendShape                          = mesh.GetBlendShapeName(index);
        var value                               = GetBlendShapeValue(blendShape, data);

        renderer.SetBlendShapeWeight(index, value);
      }
    }

    /// <summary>
    /// Returns null when the part, its mesh data or the LOD entry is missing.
    /// </summary>
    private static object GetMeshKey(AvatarVisualizationData data, int partIndex, int lodIndex) {
      return data.Parts.GetOrDefault(partIndex)?.MeshData?._lodMeshes.GetOrDefault(lodIndex)?.RuntimeKey;
    }
    
    /// <summary>
    /// Blend shapes with no entry in BlendShapeValueByName get 0.5. Example: a mesh shape whose
    /// name is absent from the map is weighted 0.5.
    /// </summary>
    private static float GetBlendShapeValue(string blendShape, AvatarVisualizationData data) {
      return !data.BlendShapeValueByName.TryGetValue(blendShape, out var value) ? 0.5f : value;
    }
    #endregion
        
    #region Texturas
    public static List<object> GetTextureKeys(AvatarVisualizationData data) {
      var                                  keys       = new List<object>();

      GetTextureKeys(keys, data);
      
      return keys;
    }

    /// <summary>
    /// Clears keys, then for every main material of every part adds its textures with the override
    /// applied, plus its detail layer's textures.
    /// </summary>
    public static void GetTextureKeys(ICollection<object> keys, AvatarVisualizationData data) {
      keys.Clear();

      foreach(var part in data.Parts) {
        foreach(var material in part.MeshData._mainMaterialsData) {
          AddTextureKeys(keys, data, part, material);
        }
      }
    }
    
    /// <summary>
    /// Each texture kind takes the override first, then the original, and null or empty keys are
    /// skipped. When both sets are null, nothing is added.
    /// </summary>
    public static void AddTextureKeys(ICollection<object> keys, TexturesData original, TexturesData overriden = null) {
      var albedo                                = GetTextureKey(original, overriden, TextureKind.Albedo)?.RuntimeKey;
      var normal                                = GetTextureKey(original, overriden, TextureKind.Normal)?.RuntimeKey;
      var universal                             = GetTextureKey(original, overriden, TextureKind.Universal)?.RuntimeKey;

      if(!string.IsNullOrEmpty((string) albedo)) {
        keys.AddIfNotContains(albedo);
      }
      
      if(!string.IsNullOrEmpty((string) normal)) {
        keys.AddIfNotContains(normal);
      }
      
      if(!string.IsNullOrEmpty((string) universal)) {
        keys.AddIfNotContains(universal);
      }
    }
    
    private static void AddTextureKeys(ICollection<object> keys, AvatarVisualizationData data, AvatarVisualizationData.PartData part, MainMaterialData material) {
      var                                  textures       = material._textures;
      var                                  overriden      = CollectionsUtil.GetOrNull(material._texturesOverrideKind, data.TexturesOverrideByKind);
      var                                  detail         = GetDetailData(data, part, material);

      AddTextureKeys(keys, textures, overriden);
      // Detail textures are added without an override, the same way ApplyDetailTexturesFor reads
      // them.
      AddTextureKeys(keys, detail?.DetailMaterialData?._textures);
    }
    
    /// <summary>
    /// The override reference wins per kind when it is non-null. Example: if the override has only
    /// an albedo, albedo comes from the override while normal and universal come from the original.
    /// Unknown kinds give null.
    /// </summary>
    public static AssetReferenceTexture2D GetTextureKey(TexturesData original, TexturesData overriden, TextureKind kind) {
      return kind switch {
        TextureKind.Albedo                      => overriden?._albedo ?? original?._albedo,
        TextureKind.Normal                      => overriden?._normal ?? original?._normal,
        TextureKind.Universal                   => overriden?._universal ?? original?._universal,
        _                                       => null
      };
    }
    #endregion
    #endregion
  }
}
