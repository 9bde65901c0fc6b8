using JetBrains.Annotations;

namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    /// <summary>
    ///     Represents the different kinds of textures that can be handled in the rendering process.
    /// </summary>
    [PublicAPI]
    public enum TextureKind
    {
        /// <summary>
        ///     Represents the Albedo texture kind, which contains the base color information of a material.
        /// </summary>
        Albedo = 0,

        /// <summary>
        ///     Represents the Normal texture kind, responsible for providing normal vectors to simulate surface details and lighting effects.
        /// </summary>
        Normal = 1,

        /// <summary>
        ///     Represents the Universal texture kind, which stores multiple compressed information in RGBA channels. It is designed to optimize memory usage and computation in specific rendering pipeline contexts.
        /// </summary>
        Universal = 2
    }
}
