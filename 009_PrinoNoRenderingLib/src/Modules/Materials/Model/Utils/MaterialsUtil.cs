/*
 * Every method is an extension on Material that writes through a property id cached in
 * ShadersProperties and never reads anything back. The render kind, highlights and extended detail
 * methods also switch keywords. The Base methods fill the main layer and the ExtendedDetail
 * methods fill a parallel set of detail properties, so a main material and a detail layer map onto
 * matching pairs. No call depends on another having run first, and a repeated call simply replaces
 * the earlier value.
 */
namespace PrinoNo.RenderingLib.Modules.Materials.Model.Utils
{
    using JetBrains.Annotations;
    using UnityEngine;
    using PrinoNo.CoreLib.Utils.UnityBased;
    using PrinoNo.RenderingLib.Constants;
    using PrinoNo.RenderingLib.Model.Utils;
    using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;

    /// <summary>
    /// Writes PrinoNo material settings into a material's shader properties. Kinds are stored as
    /// their numeric values; the kinds that pick a shader variant also switch its keyword.
    /// </summary>
    [PublicAPI]
    public static class MaterialsUtil
    {
        /// <summary>
        /// This is written whatever the current render kind is; nothing here checks that
        /// TransparentBlur is active.
        /// </summary>
        public static void ChangeMixForBlur(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdMixForBlur, value);
        }

        /// <summary>
        /// The cutoff is stored as given with no clamp, so an out-of-range value reaches the
        /// material unchanged.
        /// </summary>
        public static void ChangeAlphaCutoff(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdCutoff, value);
        }

        /// <summary>
        /// The bool becomes a number through GetInt, and unlike highlights no keyword follows it,
        /// so only the property changes.
        /// </summary>
        public static void ChangeUseAdditiveBlending(this Material material, bool value)
        {
            material.SetFloat(ShadersProperties.IdUseAdditiveBlending, value.GetInt());
        }

        public static void ChangeLinearDepthOffset(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdLinearDepthOffset, value);
        }

        /// <summary>
        /// Opaque has no keyword: every render kind keyword is off for it.
        /// </summary>
        public static void ChangeRenderKind(this Material material, RenderKind kind)
        {
            // The numeric kind is written first, then every render-kind keyword is set explicitly
            // on or off. Switching from Transparent to AlphaTest therefore turns Transparent off
            // in the same call, and at most one of these keywords stays on.
            material.SetFloat(ShadersProperties.IdRenderKind, (int) kind);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.AlphaTestZWriteOn, kind == RenderKind.AlphaTestZWriteOn);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.AlphaTest, kind == RenderKind.AlphaTest);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.Transparent, kind == RenderKind.Transparent);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.TransparentBlur, kind == RenderKind.TransparentBlur);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.Head, kind == RenderKind.Head);
        }

        public static void ChangeHighlightsAndReflections(this Material material, bool value)
        {
            // The float and the keyword come from the same bool, which keeps them in step; setting
            // only one of them elsewhere would let the two disagree.
            material.SetFloat(ShadersProperties.IdHighlightsAndReflections, value.GetInt());
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.HighlightsAndReflections, value);
        }

        /// <summary>
        /// The metallic, occlusion, smoothness and emission multipliers default to 1 in the data
        /// classes and are passed on unclamped.
        /// </summary>
        public static void ChangeMetallicScale(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdMetallicScale, value);
        }

        public static void ChangeOcclusionStrength(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdOcclusionStrength, value);
        }

        public static void ChangeSmoothnessScale(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdSmoothnessScale, value);
        }

        public static void ChangeEmissionScale(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdEmissionScale, value);
        }

        public static void ChangeUseUv2ForDetails(this Material material, bool value)
        {
            // Only a float is written here; no keyword switches the UV set.
            material.SetFloat(ShadersProperties.IdUseUv2ForDetails, value.GetInt());
        }

        public static void ChangeBaseColoring(this Material material, ColoringKind kind)
        {
            // Unlike the render kind, the coloring kind is stored only as its number and no
            // keyword is switched.
            material.SetFloat(ShadersProperties.IdColoring, (int) kind);
        }

        /// <summary>
        /// The index is the colour slot, 0 to 2.
        /// </summary>
        public static void ChangeBaseColor(this Material material, int index, Color color)
        {
            // IdBaseColors is indexed directly, so an index outside its range throws before
            // anything is written.
            material.SetColor(ShadersProperties.IdBaseColors[index], color);
        }

        public static void ChangeBaseColorOffsets(this Material material, Vector4 offsets)
        {
            // The offsets travel as one vector in a single call, unlike colours, which take one
            // call per slot.
            material.SetVector(ShadersProperties.IdBaseColorOffsets, offsets);
        }

        public static void ChangeBaseColorScales(this Material material, Vector4 scales)
        {
            // The scales are packed into one vector in the same way as the offsets.
            material.SetVector(ShadersProperties.IdBaseColorScales, scales);
        }

        public static void ChangeBaseTextureScale(this Material material, Vector2 scale)
        {
            // Tiling and offset belong to the base map property itself, not to whichever texture
            // is currently assigned there.
            material.SetTextureScale(ShadersProperties.IdBaseMap, scale);
        }

        public static void ChangeBaseTextureOffset(this Material material, Vector2 offset)
        {
            material.SetTextureOffset(ShadersProperties.IdBaseMap, offset);
        }

        public static void ChangeBaseTexture(this Material material, Texture2D texture)
        {
            // Whatever texture is given, null included, is passed to SetTexture unchecked.
            material.SetTexture(ShadersProperties.IdBaseMap, texture);
        }

        public static void ChangeNormalTexture(this Material material, Texture2D texture)
        {
            material.SetTexture(ShadersProperties.IdBumpMap, texture);
        }

        public static void ChangeUniversalTexture(this Material material, Texture2D texture)
        {
            material.SetTexture(ShadersProperties.IdUniversalMap, texture);
        }

        /// <summary>
        /// None turns both extended detail keywords off.
        /// </summary>
        public static void ChangeExtendedDetail(this Material material, ExtendedDetailKind kind)
        {
            // As with the render kind, the number is written and both keywords are set explicitly,
            // so after the call at most one of OnlyAlbedo and AllMaps is on.
            material.SetFloat(ShadersProperties.IdExtendedDetail, (int) kind);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.ExtendedDetailAlbedo, kind == ExtendedDetailKind.OnlyAlbedo);
            ShaderKeywordsUtil.ChangeKeywordState(material, ShadersKeywords.ExtendedDetailAllMaps, kind == ExtendedDetailKind.AllMaps);
        }

        public static void ChangeExtendedDetailFactors(this Material material, Vector4 factors)
        {
            // The four factors from DetailMaterialData._detailFactors pass through unchanged.
            material.SetVector(ShadersProperties.IdExtendedDetailFactors, factors);
        }

        public static void ChangeExtendedDetailNormal(this Material material, Vector3 normal)
        {
            // The Vector3 is widened to a Vector4 for SetVector with w set to 0, so (0.2, 0.5, 1)
            // is stored as (0.2, 0.5, 1, 0).
            material.SetVector(ShadersProperties.IdExtendedDetailNormal, normal);
        }

        public static void ChangeExtendedDetailMetallicScale(this Material material, float value)
        {
            // The detail layer has its own multipliers, separate from the base scales, so a detail
            // can differ from the material under it.
            material.SetFloat(ShadersProperties.IdExtendedDetailMetallicScale, value);
        }

        public static void ChangeExtendedDetailSmoothnessScale(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdExtendedDetailSmoothnessScale, value);
        }

        public static void ChangeExtendedDetailEmissionScale(this Material material, float value)
        {
            material.SetFloat(ShadersProperties.IdExtendedDetailEmissionScale, value);
        }

        public static void ChangeExtendedDetailBlending(this Material material, BlendingKind kind)
        {
            // The blending kind is stored only as its number, with no keyword.
            material.SetFloat(ShadersProperties.IdExtendedDetailBlending, (int) kind);
        }

        public static void ChangeExtendedDetailColoring(this Material material, ColoringKind kind)
        {
            // Detail colouring uses its own property, so the base layer and the detail layer can
            // take different coloring kinds.
            material.SetFloat(ShadersProperties.IdExtendedDetailColoring, (int) kind);
        }

        /// <summary>
        /// The index is the colour slot, 0 to 2.
        /// </summary>
        public static void ChangeExtendedDetailColor(this Material material, int index, Color color)
        {
            // This uses the same direct indexing as ChangeBaseColor, over IdExtendedDetailColors,
            // and throws the same way on a bad index.
            material.SetColor(ShadersProperties.IdExtendedDetailColors[index], color);
        }

        public static void ChangeExtendedDetailColorOffsets(this Material material, Vector4 offsets)
        {
            material.SetVector(ShadersProperties.IdExtendedDetailColorOffsets, offsets);
        }

        public static void ChangeExtendedDetailColorScales(this Material material, Vector4 scales)
        {
            material.SetVector(ShadersProperties.IdExtendedDetailColorScales, scales);
        }

        public static void ChangeExtendedDetailTextureScale(this Material material, Vector2 scale)
        {
            // Tiling and offset here act on the detail map property only and are independent of
            // the base map's.
            material.SetTextureScale(ShadersProperties.IdExtendedDetailMap, scale);
        }

        public static void ChangeExtendedDetailTextureOffset(this Material material, Vector2 offset)
        {
            material.SetTextureOffset(ShadersProperties.IdExtendedDetailMap, offset);
        }

        public static void ChangeExtendedDetailTexture(this Material material, Texture2D texture)
        {
            // The detail textures mirror the three base slots: albedo goes to the detail map,
            // normal to the detail bump map and universal to the detail universal map.
            material.SetTexture(ShadersProperties.IdExtendedDetailMap, texture);
        }

        public static void ChangeExtendedDetailNormalTexture(this Material material, Texture2D texture)
        {
            material.SetTexture(ShadersProperties.IdExtendedDetailBumpMap, texture);
        }

        public static void ChangeExtendedDetailUniversalTexture(this Material material, Texture2D texture)
        {
            material.SetTexture(ShadersProperties.IdExtendedDetailUniversalMap, texture);
        }
    }
}
