/*
 * Vertex color use, valued 0 to 2: none, multiplying albedo, or multiplying the universal map.
 */
using JetBrains.Annotations;

namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    [PublicAPI]
    public enum VertexColorUsingKind
    {
        None = 0,
        MultiplyAlbedo = 1,
        MultiplyUniversal = 2
    }
}
