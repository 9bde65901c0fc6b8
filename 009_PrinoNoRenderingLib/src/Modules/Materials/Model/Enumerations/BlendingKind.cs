/*
 * Blend modes with explicit numbers 0 to 4, so reordering the members never changes a value.
 */
namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    using JetBrains.Annotations;

    [PublicAPI]
    public enum BlendingKind
    {
        Default = 0,

        Multiply = 1,

        Screen = 2,

        HardLight = 3,

        Overlay = 4
    }
}
