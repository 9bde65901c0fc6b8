using UnityEngine;

namespace PrinoNo.CoreLib.Attributes
{
    /// <summary>
    /// Shows an int or byte field as a 0 to 255 slider in the inspector.
    /// </summary>
    public class Range255Attribute : PropertyAttribute
    {
        public const int Min = 0;
        public const int Max = 255;
    }
}
