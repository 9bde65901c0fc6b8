/*
 * Names each shader property the PrinoNo shaders use and turns each name into an integer ID with
 * Shader.PropertyToID during static initialization. The string consts serve code that works with
 * names, and the IDs serve the Material and CommandBuffer setters that take an int and so skip
 * hashing a string on every call. Private names are reachable only through their IDs, and a few
 * public names have no ID at all. IDs hold only for the running session, so they belong in memory
 * and not in saved data.
 */
namespace PrinoNo.RenderingLib.Constants
{
    using UnityEngine;

    /// <summary>
    /// Static readonly fields initialize in textual order, so each array of IDs must come after the
    /// IDs it reads; otherwise it captures zeros.
    /// </summary>
    public static class ShadersProperties
    {
        /// <summary>
        /// Each string must match the shader's property name exactly, including case. A misspelled
        /// name still gets an ID, so a typo shows up only as the shader not reacting.
        /// </summary>
        public const string MixForBlur = "_MixForBlur";
        public const string Cutoff = "_Cutoff";
        public const string UseAdditiveBlending = "_UseAdditiveBlending";
        public const string LinearDepthOffset = "_LinearDepthOffset";
        public const string BaseMap = "_BaseMap";

        /// <summary>
        /// Material-state properties. Two of them share their names with the ShaderKind and
        /// RenderKind enumerations.
        /// </summary>
        public const string ShaderKind = "_ShaderKind";
        public const string RenderKind = "_RenderKind";
        public const string Cull = "_Cull";
        public const string SrcBlend = "_SrcBlend";
        public const string DstBlend = "_DstBlend";
        public const string BlendOp = "_BlendOp";
        public const string ZWrite = "_ZWrite";

        /// <summary>
        /// These three names are private, so other code reaches them only through IdEditorFoldouts,
        /// IdPrinoNoBlurStrength and IdPrinoNoBlurWaveFactors.
        /// </summary>
        private const string EditorFoldouts = "_EditorFoldouts";
        private const string PrinoNoBlurStrength = "_PrinoNo_BlurStrength";
        private const string PrinoNoBlurWaveFactors = "_PrinoNo_BlurWaveFactors";

        /// <summary>
        /// Main-surface group. The simple detail group repeats its metallic, smoothness and
        /// emission scales, and the extended group also repeats the occlusion strength.
        /// </summary>
        public const string BumpMap = "_BumpMap";
        public const string UniversalMap = "_UniversalMap";
        public const string HighlightsAndReflections = "_HighlightsAndReflections";
        public const string MetallicScale = "_MetallicScale";
        public const string OcclusionStrength = "_OcclusionStrength";
        public const string SmoothnessScale = "_SmoothnessScale";
        public const string EmissionScale = "_EmissionScale";

        /// <summary>
        /// The shader strings end in RB and GA, while the C# names use Rb and Ga. Only the string
        /// has to match the shader.
        /// </summary>
        public const string VertexColorUsing = "_VertexColorUsing";
        public const string UvsNormalUniversal = "_UvsNormalUniversal";
        public const string MultiplyUniversalRb = "_MultiplyUniversalRB";
        public const string MultiplyUniversalGa = "_MultiplyUniversalGA";

        /// <summary>
        /// A coloring setting plus three colors with offsets and scales. Both detail layers repeat
        /// this five-part pattern under their own prefix.
        /// </summary>
        public const string Coloring = "_Coloring";

        public const string BaseColor0 = "_BaseColor0";
        public const string BaseColor1 = "_BaseColor1";
        public const string BaseColor2 = "_BaseColor2";
        public const string BaseColorOffsets = "_BaseColorOffsets";
        public const string BaseColorScales = "_BaseColorScales";

        /// <summary>
        /// The string spells UV in capitals, unlike the C# name.
        /// </summary>
        public const string UseUv2ForDetails = "_UseUV2ForDetails";

        /// <summary>
        /// Simple detail layer: an on switch, factors, its own normal, three scales, blending,
        /// coloring, the three-color set and one map.
        /// </summary>
        public const string UseSimpleDetail = "_UseSimpleDetail";
        public const string SimpleDetailFactors = "_SimpleDetailFactors";
        public const string SimpleDetailNormal = "_SimpleDetailNormal";
        public const string SimpleDetailMetallicScale = "_SimpleDetailMetallicScale";
        public const string SimpleDetailSmoothnessScale = "_SimpleDetailSmoothnessScale";
        public const string SimpleDetailEmissionScale = "_SimpleDetailEmissionScale";

        public const string SimpleDetailBlending = "_SimpleDetailBlending";
        public const string SimpleDetailColoring = "_SimpleDetailColoring";

        public const string SimpleDetailColor0 = "_SimpleDetailColor0";
        public const string SimpleDetailColor1 = "_SimpleDetailColor1";
        public const string SimpleDetailColor2 = "_SimpleDetailColor2";
        public const string SimpleDetailColorOffsets = "_SimpleDetailColorOffsets";
        public const string SimpleDetailColorScales = "_SimpleDetailColorScales";

        public const string SimpleDetailMap = "_SimpleDetailMap";

        /// <summary>
        /// Extended detail layer. Beyond the simple layer, it adds an occlusion strength, factor
        /// scales for the albedo, bump and universal maps, and its own bump and universal maps.
        /// </summary>
        public const string ExtendedDetail = "_ExtendedDetail";
        public const string ExtendedDetailFactors = "_ExtendedDetailFactors";
        public const string ExtendedDetailNormal = "_ExtendedDetailNormal";
        public const string ExtendedDetailMetallicScale = "_ExtendedDetailMetallicScale";
        public const string ExtendedDetailOcclusionStrength = "_ExtendedDetailOcclusionStrength";
        public const string ExtendedDetailSmoothnessScale = "_ExtendedDetailSmoothnessScale";
        public const string ExtendedDetailEmissionScale = "_ExtendedDetailEmissionScale";

        public const string ExtendedDetailAlbedoFactorScale = "_ExtendedDetailAlbedoFactorScale";
        public const string ExtendedDetailBumpFactorScale = "_ExtendedDetailBumpFactorScale";
        public const string ExtendedDetailUniversalFactorScale = "_ExtendedDetailUniversalFactorScale";

        public const string ExtendedDetailBlending = "_ExtendedDetailBlending";
        public const string ExtendedDetailColoring = "_ExtendedDetailColoring";

        public const string ExtendedDetailColor0 = "_ExtendedDetailColor0";
        public const string ExtendedDetailColor1 = "_ExtendedDetailColor1";
        public const string ExtendedDetailColor2 = "_ExtendedDetailColor2";
        public const string ExtendedDetailColorOffsets = "_ExtendedDetailColorOffsets";
        public const string ExtendedDetailColorScales = "_ExtendedDetailColorScales";

        public const string ExtendedDetailMap = "_ExtendedDetailMap";
        public const string ExtendedDetailBumpMap = "_ExtendedDetailBumpMap";
        public const string ExtendedDetailUniversalMap = "_ExtendedDetailUniversalMap";

        /// <summary>
        /// ReceiveShadows is public, and the five names after it are private and reached only
        /// through their IDs.
        /// </summary>
        public const string ReceiveShadows = "_ReceiveShadows";
        private const string ClipSpaceMultiplier = "_ClipSpaceMultiplier";
        private const string InstOffsets = "_InstOffsets";
        private const string LastFrame = "_LastFrame";
        private const string StatesBuffer = "_StatesBuffer";
        private const string VerticesBuffer = "_VerticesBuffer";

        /// <summary>
        /// URP camera textures. The color and opaque names are public strings with no ID below, so
        /// callers use them by name, while the depth name is private and exposed only as
        /// IdCameraDepthTexture.
        /// </summary>
        public const string UnityCameraColor = "_CameraColorTexture";
        public const string UnityCameraOpaque = "_CameraOpaqueTexture";
        private const string UnityCameraDepth = "_CameraDepthTexture";
        private const string UnityScaleBiasRt = "_ScaleBiasRt";

        /// <summary>
        /// Stock URP Lit property names. These five are private and exposed only through their IDs.
        /// </summary>
        private const string Metallic = "_Metallic";
        private const string MetallicGlossMap = "_MetallicGlossMap";
        private const string OcclusionMap = "_OcclusionMap";
        private const string Smoothness = "_Smoothness";
        private const string EmissionMap = "_EmissionMap";
        /// <summary>
        /// A public name with no ID. Unlike BaseColor0 to 2, it can only be used by string.
        /// </summary>
        public const string BaseColor = "_BaseColor";
        /// <summary>
        /// This is a separate property from VertexColorUsing above, with a different string and its
        /// own ID.
        /// </summary>
        public const string UseVertexColor = "_UseVertexColor";
        public const string UseTexture = "_UseTexture";

        /// <summary>
        /// Computed once at class initialization. Shader.PropertyToID returns the same ID for the
        /// same name for the rest of the session, so these IDs match any computed elsewhere from
        /// the same strings.
        /// </summary>
        public static readonly int IdMixForBlur = Shader.PropertyToID(MixForBlur);
        public static readonly int IdCutoff = Shader.PropertyToID(Cutoff);
        public static readonly int IdUseAdditiveBlending = Shader.PropertyToID(UseAdditiveBlending);
        public static readonly int IdLinearDepthOffset = Shader.PropertyToID(LinearDepthOffset);
        public static readonly int IdBaseMap = Shader.PropertyToID(BaseMap);

        public static readonly int IdShaderKind = Shader.PropertyToID(ShaderKind);
        public static readonly int IdRenderKind = Shader.PropertyToID(RenderKind);
        public static readonly int IdCull = Shader.PropertyToID(Cull);
        public static readonly int IdSrcBlend = Shader.PropertyToID(SrcBlend);
        public static readonly int IdDstBlend = Shader.PropertyToID(DstBlend);
        public static readonly int IdBlendOp = Shader.PropertyToID(BlendOp);
        public static readonly int IdZWrite = Shader.PropertyToID(ZWrite);

        public static readonly int IdEditorFoldouts = Shader.PropertyToID(EditorFoldouts);
        public static readonly int IdPrinoNoBlurStrength = Shader.PropertyToID(PrinoNoBlurStrength);
        public static readonly int IdPrinoNoBlurWaveFactors = Shader.PropertyToID(PrinoNoBlurWaveFactors);

        public static readonly int IdBumpMap = Shader.PropertyToID(BumpMap);
        public static readonly int IdUniversalMap = Shader.PropertyToID(UniversalMap);
        public static readonly int IdHighlightsAndReflections = Shader.PropertyToID(HighlightsAndReflections);
        public static readonly int IdMetallicScale = Shader.PropertyToID(MetallicScale);
        public static readonly int IdOcclusionStrength = Shader.PropertyToID(OcclusionStrength);
        public static readonly int IdSmoothnessScale = Shader.PropertyToID(SmoothnessScale);
        public static readonly int IdEmissionScale = Shader.PropertyToID(EmissionScale);

        public static readonly int IdVertexColorUsing = Shader.PropertyToID(VertexColorUsing);
        public static readonly int IdUvsNormalUniversal = Shader.PropertyToID(UvsNormalUniversal);
        public static readonly int IdMultiplyUniversalRb = Shader.PropertyToID(MultiplyUniversalRb);
        public static readonly int IdMultiplyUniversalGa = Shader.PropertyToID(MultiplyUniversalGa);

        public static readonly int IdColoring = Shader.PropertyToID(Coloring);

        public static readonly int IdBaseColor0 = Shader.PropertyToID(BaseColor0);
        public static readonly int IdBaseColor1 = Shader.PropertyToID(BaseColor1);
        public static readonly int IdBaseColor2 = Shader.PropertyToID(BaseColor2);

        /// <summary>
        /// Indexed by color slot 0 to 2, so code can pick a slot's ID with a loop index. It reads
        /// IdBaseColor0 to 2, which are already set above it.
        /// </summary>
        public static readonly int[] IdBaseColors = new[] {IdBaseColor0, IdBaseColor1, IdBaseColor2};

        public static readonly int IdBaseColorOffsets = Shader.PropertyToID(BaseColorOffsets);
        public static readonly int IdBaseColorScales = Shader.PropertyToID(BaseColorScales);

        public static readonly int IdUseUv2ForDetails = Shader.PropertyToID(UseUv2ForDetails);

        public static readonly int IdUseSimpleDetail = Shader.PropertyToID(UseSimpleDetail);
        public static readonly int IdSimpleDetailFactors = Shader.PropertyToID(SimpleDetailFactors);
        public static readonly int IdSimpleDetailNormal = Shader.PropertyToID(SimpleDetailNormal);
        public static readonly int IdSimpleDetailMetallicScale = Shader.PropertyToID(SimpleDetailMetallicScale);
        public static readonly int IdSimpleDetailSmoothnessScale = Shader.PropertyToID(SimpleDetailSmoothnessScale);
        public static readonly int IdSimpleDetailEmissionScale = Shader.PropertyToID(SimpleDetailEmissionScale);

        public static readonly int IdSimpleDetailBlending = Shader.PropertyToID(SimpleDetailBlending);
        public static readonly int IdSimpleDetailColoring = Shader.PropertyToID(SimpleDetailColoring);

        public static readonly int IdSimpleDetailColor0 = Shader.PropertyToID(SimpleDetailColor0);
        public static readonly int IdSimpleDetailColor1 = Shader.PropertyToID(SimpleDetailColor1);
        public static readonly int IdSimpleDetailColor2 = Shader.PropertyToID(SimpleDetailColor2);

        /// <summary>
        /// Uses the same slot order as IdBaseColors, for the simple detail layer. It also depends
        /// on the three IDs above being set first.
        /// </summary>
        public static readonly int[] IdSimpleDetailColors =
            new[] {IdSimpleDetailColor0, IdSimpleDetailColor1, IdSimpleDetailColor2};

        public static readonly int IdSimpleDetailColorOffsets = Shader.PropertyToID(SimpleDetailColorOffsets);
        public static readonly int IdSimpleDetailColorScales = Shader.PropertyToID(SimpleDetailColorScales);

        public static readonly int IdSimpleDetailMap = Shader.PropertyToID(SimpleDetailMap);
        
        /// <summary>
        /// The extended layer's on switch is _ExtendedDetail, while the simple layer's is
        /// _UseSimpleDetail, so the two names differ in form.
        /// </summary>
        public static readonly int IdExtendedDetail = Shader.PropertyToID(ExtendedDetail);
        public static readonly int IdExtendedDetailFactors = Shader.PropertyToID(ExtendedDetailFactors);
        public static readonly int IdExtendedDetailNormal = Shader.PropertyToID(ExtendedDetailNormal);
        public static readonly int IdExtendedDetailMetallicScale = Shader.PropertyToID(ExtendedDetailMetallicScale);
        public static readonly int IdExtendedDetailOcclusionStrength = Shader.PropertyToID(ExtendedDetailOcclusionStrength);
        public static readonly int IdExtendedDetailSmoothnessScale = Shader.PropertyToID(ExtendedDetailSmoothnessScale);
        public static readonly int IdExtendedDetailEmissionScale = Shader.PropertyToID(ExtendedDetailEmissionScale);

        /// <summary>
        /// Per-map factor scales exist only in the extended group. The simple group has just
        /// SimpleDetailFactors.
        /// </summary>
        public static readonly int IdExtendedDetailAlbedoFactorScale = Shader.PropertyToID(ExtendedDetailAlbedoFactorScale);
        public static readonly int IdExtendedDetailBumpFactorScale = Shader.PropertyToID(ExtendedDetailBumpFactorScale);
        public static readonly int IdExtendedDetailUniversalFactorScale = Shader.PropertyToID(ExtendedDetailUniversalFactorScale);

        public static readonly int IdExtendedDetailBlending = Shader.PropertyToID(ExtendedDetailBlending);
        public static readonly int IdExtendedDetailColoring = Shader.PropertyToID(ExtendedDetailColoring);

        public static readonly int IdExtendedDetailColor0 = Shader.PropertyToID(ExtendedDetailColor0);
        public static readonly int IdExtendedDetailColor1 = Shader.PropertyToID(ExtendedDetailColor1);
        public static readonly int IdExtendedDetailColor2 = Shader.PropertyToID(ExtendedDetailColor2);

        /// <summary>
        /// The third slot array, for the extended detail layer: index 2 maps to
        /// IdExtendedDetailColor2.
        /// </summary>
        public static readonly int[] IdExtendedDetailColors =
            new[] {IdExtendedDetailColor0, IdExtendedDetailColor1, IdExtendedDetailColor2};

        public static readonly int IdExtendedDetailColorOffsets = Shader.PropertyToID(ExtendedDetailColorOffsets);
        public static readonly int IdExtendedDetailColorScales = Shader.PropertyToID(ExtendedDetailColorScales);

        public static readonly int IdExtendedDetailMap = Shader.PropertyToID(ExtendedDetailMap);
        public static readonly int IdExtendedDetailBumpMap = Shader.PropertyToID(ExtendedDetailBumpMap);
        public static readonly int IdExtendedDetailUniversalMap = Shader.PropertyToID(ExtendedDetailUniversalMap);

        /// <summary>
        /// IDs for ReceiveShadows and the five private names declared with it, in the same order.
        /// </summary>
        public static readonly int IdReceiveShadows = Shader.PropertyToID(ReceiveShadows);
        public static readonly int IdClipSpaceMultiplier = Shader.PropertyToID(ClipSpaceMultiplier);
        public static readonly int IdInstOffsets = Shader.PropertyToID(InstOffsets);
        public static readonly int IdLastFrame = Shader.PropertyToID(LastFrame);
        public static readonly int IdStatesBuffer = Shader.PropertyToID(StatesBuffer);
        public static readonly int IdVerticesBuffer = Shader.PropertyToID(VerticesBuffer);

        // Unity base shader properties
        public static readonly int IdCameraDepthTexture = Shader.PropertyToID(UnityCameraDepth);
        /// <summary>
        /// The depth and scale-bias names are private, so these IDs are the only handles on them.
        /// </summary>
        public static readonly int IdScaleBiasRt = Shader.PropertyToID(UnityScaleBiasRt);
        public static readonly int IdMetallic = Shader.PropertyToID(Metallic);
        public static readonly int IdMetallicGlossMap = Shader.PropertyToID(MetallicGlossMap);
        public static readonly int IdOcclusionMap = Shader.PropertyToID(OcclusionMap);
        public static readonly int IdSmoothness = Shader.PropertyToID(Smoothness);
        public static readonly int IdEmissionMap = Shader.PropertyToID(EmissionMap);
        /// <summary>
        /// These two IDs pair with the public UseVertexColor and UseTexture names, unlike the
        /// others in this block, whose names are private.
        /// </summary>
        public static readonly int IdUseVertexColor = Shader.PropertyToID(UseVertexColor);
        public static readonly int IdUseTexture = Shader.PropertyToID(UseTexture);
    }
}
