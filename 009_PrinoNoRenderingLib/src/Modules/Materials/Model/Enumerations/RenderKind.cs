namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    using JetBrains.Annotations;

    /// <summary>
    ///     Defines the different rendering modes for a material in the PrinoNo framework.
    ///     Each enum value represents a specific rendering configuration, designed to fine-tune
    ///     the visual outcome of rendering on various performance requirements and visual effects.
    /// </summary>
    [PublicAPI]
    public enum RenderKind
    {
        /// <summary>
        ///     Opaque render mode—ideal for rendering fully opaque objects.
        ///     This mode skips certain transparency and blending behaviors for optimal performance.
        /// </summary>
        Opaque = 0,

        /// <summary>
        ///     Alpha test mode with Z-write enabled.
        ///     Objects here have distinct alpha thresholds for pixel clipping, and they include Z-buffer modifications for depth testing.
        /// </summary>
        AlphaTestZWriteOn = 1,

        /// <summary>
        ///     Alpha test mode without Z-write.
        ///     Useful for objects with clipped pixels but that don't modify the depth buffer.
        /// </summary>
        AlphaTest = 2,

        /// <summary>
        ///     Transparent mode for objects that require blending with the background (alpha blending).
        /// </summary>
        Transparent = 3,

        /// <summary>
        ///     Transparent blur mode.
        ///     This mode uses alpha blending combined with application of a blurring effect, often when working with effects like glass or soft lighting.
        /// </summary>
        TransparentBlur = 4,

        /// <summary>
        ///     Head overlay mode, used by the brows and lashes material drawn over the head.
        /// </summary>
        Head = 5
    }
}
