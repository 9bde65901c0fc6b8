/*
 * Values 0 to 2 are plain choices, not flags: Uv3And4 is 2, separate from Uv3.
 */
using JetBrains.Annotations;

namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    [PublicAPI]
    public enum UvsNormalUniversalKind
    {
        Uv0 = 0,

        Uv3 = 1,

        Uv3And4 = 2
    }
}
