namespace PrinoNo.RenderingLib.Modules.Culling.Model.Enumerations
{
    using JetBrains.Annotations;

    /// <summary>
    /// The numeric values may be serialized, so reordering members changes the meaning of existing
    /// data.
    /// </summary>
    [PublicAPI]
    public enum CullingZoneKind
    {
        Blocker = 0, // If inside zone, the rest become disabled
        BlockerCanBeBlocked = 1, // Same as "Blocker", but can be blocked by closer "Blocker" zone
        CanBeBlocked = 2, // If inside zone, and a "Blocker" or "BlockerCanBeBlocked" is closer, this zone becomes disabled
        TransparentBlocker = 3, // Works as the normal Blocker but its rendering layer is ignored from RenderingLayer feature
        /// <summary>
        /// Unlike the other kinds, this one has no blocking rule given.
        /// </summary>
        RenderingLayerToggle = 4
    }
}
