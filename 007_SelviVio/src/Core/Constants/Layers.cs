/*
 * Resolves layer names to Unity layer indices and bit masks once, when the class is first used, so
 * callers get ints and LayerMasks for raycasts and layer checks without string lookups. Some masks
 * join two layers, and the activity and trigger groups are arrays indexed by position.
 */
using UnityEngine;

namespace SelviVio.Core.Constants
{
    public static class Layers
    {
        private const string CharactersName = "Characters";
        private const string FloorName = "Floor";
        private const string OverSizeName = "OverSize";
        private const string SimpleObstacleName = "SimpleObstacle";
        private const string Size025Name = "Size0.25m";
        private const string TriggerBlockerName = "TriggerBlocker";
        private const string UiName = "UI";
        private const string WallName = "Wall";
        private const string WallTriggerBlockerName = "WallTriggerBlocker";
        /// <summary>
        /// LayerMask.NameToLayer returns -1 when a name is not defined in the project's layer
        /// settings.
        /// </summary>
        public static readonly int Characters = LayerMask.NameToLayer(CharactersName);
        public static readonly int Floor = LayerMask.NameToLayer(FloorName);
        public static readonly int OverSize = LayerMask.NameToLayer(OverSizeName);
        public static readonly int Size025 = LayerMask.NameToLayer(Size025Name);
        public static readonly int Ui = LayerMask.NameToLayer(UiName);
        public static readonly int WallTriggerBlocker = LayerMask.NameToLayer(WallTriggerBlockerName);

        public static readonly LayerMask CharactersMask = LayerMask.GetMask(CharactersName);
        public static readonly LayerMask FloorMask = LayerMask.GetMask(FloorName);
        /// <summary>
        /// WallTriggerBlocker is part of both TriggerBlockers and Walls, so objects on that layer
        /// are hit by queries using either mask.
        /// </summary>
        public static readonly LayerMask TriggerBlockers = LayerMask.GetMask(TriggerBlockerName, WallTriggerBlockerName);
        public static readonly LayerMask UiMask = LayerMask.GetMask(UiName);
        public static readonly LayerMask Walls = LayerMask.GetMask(WallName, WallTriggerBlockerName);

        /// <summary>
        /// One mask per activity slot, indexed 0 to 3.
        /// </summary>
        public static readonly LayerMask[] Activities =
        {
            LayerMask.GetMask("Activities0"),
            LayerMask.GetMask("Activities1"),
            LayerMask.GetMask("Activities2"),
            LayerMask.GetMask("Activities3"),
        };

        /// <summary>
        /// Five trigger layers plus Floor. Floor must stay declared above this array because static
        /// initializers run in text order; placed below, it would still read 0 here.
        /// </summary>
        public static readonly int[] TriggeringLayers =
        {
            LayerMask.NameToLayer("Trigger5m"),
            LayerMask.NameToLayer("Trigger25m"),
            LayerMask.NameToLayer("Trigger50m"),
            LayerMask.NameToLayer("Trigger100m"),
            LayerMask.NameToLayer("Trigger500m"),
            Floor,
        };
    }
}
