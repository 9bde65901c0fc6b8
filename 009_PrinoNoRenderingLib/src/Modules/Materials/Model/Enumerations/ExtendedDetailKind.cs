/*
 * Extended detail modes numbered 0 to 2: none, albedo only, or all maps.
 */
namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    using JetBrains.Annotations;

    [PublicAPI]
    public enum ExtendedDetailKind
    {
        None = 0,

        OnlyAlbedo = 1,

        AllMaps = 2
    }
}
