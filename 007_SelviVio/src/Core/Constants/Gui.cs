/*
 * Shared drawing constants: byte alpha levels on the 0 to 255 scale, a scale that flattens y to
 * 0.01 for thin planes, and a white bold label style bottom-centred in a fixed 200 by 200 box.
 */
using UnityEngine;

namespace SelviVio.Core.Constants
{
    public static class Gui
    {
        public const byte GizmosAlpha64 = 64;
        public const byte GizmosAlpha192 = 192;

        public static readonly Vector3 GizmosPlaneScale = new Vector3(1f, 0.01f, 1f);

        public static readonly GUIStyle GuiStyle = new GUIStyle
        {
            alignment = TextAnchor.LowerCenter,
            fontSize = 12,
            fontStyle = FontStyle.Bold,
            fixedWidth = 200,
            fixedHeight = 200,
            normal =
            {
                textColor = Color.white,
            },
        };
    }
}
