/*
 * Choices for MultiplyUniversalRb, numbered 0 to 2. Unlike the Ga variant, it has no Uv6 option.
 */
namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    using JetBrains.Annotations;

    [PublicAPI]
    public enum MultiplyUniversalRbKind
    {
        None = 0,

        VertexColor = 1,

        Uv5 = 2
    }
}
