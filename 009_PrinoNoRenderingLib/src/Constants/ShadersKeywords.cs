/*
 * Keyword strings that switch the PrinoNo shaders, grouped by quality, highlights, detail mode,
 * render mode and input source. The last two keywords lack the PRINONO prefix.
 */
namespace PrinoNo.RenderingLib.Constants
{
    public static class ShadersKeywords
    {
        /// <summary>
        /// Only Ultra and Medium have keywords, and the Low quality level has none.
        /// </summary>
        public const string ShadersUltra = "_PRINONO_SHADERS_ULTRA";
        public const string ShadersMedium = "_PRINONO_SHADERS_MEDIUM";

        public const string HighlightsAndReflections = "_PRINONO_HIGHLIGHTS_AND_REFLECTIONS";

        public const string SimpleDetail = "_PRINONO_SIMPLE_DETAIL";

        /// <summary>
        /// Gives one keyword for each non-None ExtendedDetailKind value.
        /// </summary>
        public const string ExtendedDetailAlbedo = "_PRINONO_EXTENDED_ALBEDO";
        public const string ExtendedDetailAllMaps = "_PRINONO_EXTENDED_ALL_MAPS";
        
        /// <summary>
        /// Gives one keyword for each RenderKind value except Opaque, which has none here.
        /// </summary>
        public const string AlphaTestZWriteOn = "_PRINONO_ALPHA_TEST_ZWRITE_ON";
        public const string AlphaTest = "_PRINONO_ALPHA_TEST";
        public const string Transparent = "_PRINONO_TRANSPARENT";
        public const string TransparentBlur = "_PRINONO_TRANSPARENT_BLUR";
        public const string Head = "_PRINONO_HEAD";

        public const string UseVertexColor = "_PRINONO_USE_VERTEX_COLOR";
        public const string UseTexture = "_PRINONO_USE_TEXTURE";
        public const string ReceiveShadowsOff = "_RECEIVE_SHADOWS_OFF";
        public const string EnvironmentReflectionsOff = "_ENVIRONMENTREFLECTIONS_OFF";
    }
}
