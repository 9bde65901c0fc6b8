namespace PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations
{
    using JetBrains.Annotations;

    /// <summary>
    /// No explicit values are given, so the implicit 0, 1, 2 is what gets stored; inserting a
    /// member shifts them.
    /// </summary>
    [PublicAPI]
    public enum ColoringKind
    {
        None,

        Single,

        Multi,

        /// <summary>
        /// The head's main material: its three colour slots are skin, lips and eyes.
        /// </summary>
        HeadMain1
    }
}
