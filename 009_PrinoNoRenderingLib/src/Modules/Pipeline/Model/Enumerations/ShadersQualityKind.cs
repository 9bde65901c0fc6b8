namespace PrinoNo.RenderingLib.Modules.Pipeline.Model.Enumerations
{
    using JetBrains.Annotations;

    /// <summary>
    ///     Represents the different quality levels available for shader rendering in the PrinoNo framework.
    ///     This enum metadata provides information about the quality levels and their corresponding identifiers,
    ///     which can be used to enable or disable certain shader keywords based on the desired rendering fidelity.
    /// </summary>
    [PublicAPI]
    public enum ShadersQualityKind
    {
        /// <summary>
        ///     Represents the low-quality shader rendering mode.
        ///     This mode is optimized for performance and is suitable for scenarios where rendering speed is the highest priority
        ///     over visual fidelity.
        /// </summary>
        Low = 0,

        /// <summary>
        ///     Represents the medium-quality shader rendering mode.
        ///     This mode provides a balance between performance and visual quality, making it suitable for general-purpose
        ///     scenarios where moderate visual fidelity is required without significant performance overhead.
        /// </summary>
        Medium = 1,

        /// <summary>
        ///     Represents the high-quality shader rendering mode.
        ///     This mode is designed to produce the best visual fidelity among the available options.
        ///     It is ideal for scenarios where rendering quality is the highest priority, even at the cost of increased
        ///     computational resources.
        /// </summary>
        Ultra = 2
    }
}
