namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    /// <summary>
    ///     Enum representing different shader kinds in the PrinoNo framework.
    ///     This is used to categorize and filter available shaders for materials, based on lighting compatibility.
    /// </summary>
    public enum ShaderKind
    {
        /// <summary>
        ///     Represents an unknown or unspecified shader kind.
        ///     This value is typically used as a fallback or for error handling when the shader type is not recognized.
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     Represents a lit shader kind, designed to interact with the lighting system, producing realistic lighting effects through calculations of surface properties and lighting conditions.
        /// </summary>
        Lit = 1,

        /// <summary>
        ///     Represents an unlit shader kind, which is not influenced by lighting and produces constant color output regardless of light sources or environment lighting conditions.
        /// </summary>
        Unlit = 2
    }
}
