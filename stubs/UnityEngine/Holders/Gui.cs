// Stand-in for Unity's IMGUI style types (GUIStyle, GUIStyleState, FontStyle, TextAnchor) and
// GUIUtility.systemCopyBuffer: holders that keep what is set; the copy buffer is kept in memory
// for the run (it does not reach the machine's clipboard).
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            wordWrap = other.wordWrap;
            richText = other.richText;
            // Only these fields and the normal state are copied, and active starts fresh; Unity's
            // copy constructor copies the whole style.
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        public string name { get; set; } = string.Empty;
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
    }

    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
