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
    }
}
