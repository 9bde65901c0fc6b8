namespace PrinoNo.RenderingLib.Constants
{
    /// <summary>
    /// Tag key and values as read from a shader's RenderType tag.
    /// </summary>
    public static class ShadersTags
    {
        public const string RenderType = "RenderType";
        public const string ValueOpaque = "Opaque";
        public const string ValueTransparent = "Transparent";

        /// <summary>
        /// LightMode values of the Universal Render Pipeline passes that the draw passes render.
        /// </summary>
        public const string LightModeSrpDefaultUnlit = "SRPDefaultUnlit";
        public const string LightModeUniversalForward = "UniversalForward";
        public const string LightModeUniversalForwardOnly = "UniversalForwardOnly";
    }
}
