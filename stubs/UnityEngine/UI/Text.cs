// Stand-in for UnityEngine.UI's Text: a graphic holding a string and its size settings. Its mesh
// has one quad per visible character, laid out in lines of a fixed advance (half the font size)
// that wrap at the rect's width; rich-text tags are not drawn when supportRichText is on.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private bool m_AlignByGeometry;

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = string.Empty;
                }
                else
                {
                    if (m_Text == value) return;
                    m_Text = value;
                }
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int fontSize
        {
            get => m_FontSize;
            set
            {
                if (m_FontSize == value) return;
                m_FontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public bool supportRichText
        {
            get => m_RichText;
            set
            {
                if (m_RichText == value) return;
                m_RichText = value;
                SetVerticesDirty();
            }
        }

        public float lineSpacing
        {
            get => m_LineSpacing;
            set
            {
                m_LineSpacing = value;
                SetVerticesDirty();
            }
        }

        public bool resizeTextForBestFit
        {
            get => m_BestFit;
            set
            {
                m_BestFit = value;
                SetVerticesDirty();
            }
        }

        public int resizeTextMinSize
        {
            get => m_MinSize;
            set => m_MinSize = value;
        }

        public int resizeTextMaxSize
        {
            get => m_MaxSize;
            set => m_MaxSize = value;
        }

        public bool alignByGeometry
        {
            get => m_AlignByGeometry;
            set => m_AlignByGeometry = value;
        }

        /// <summary>The text as drawn: without rich-text tags when they are supported.</summary>
        internal string VisibleText => m_RichText ? RichText.Strip(m_Text) : m_Text ?? string.Empty;

        private float Advance => m_FontSize * 0.5f;

        public virtual float preferredWidth
        {
            get
            {
                var widest = 0;
                foreach (var line in VisibleText.Split('\n')) widest = Math.Max(widest, line.Length);
                return widest * Advance;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh) =>
            GlyphQuads.Fill(vh, GetPixelAdjustedRect(), VisibleText, m_FontSize, m_LineSpacing, color);
    }

    /// <summary>The text stand-ins' mesh: one quad per visible character, a fixed advance of half the
    /// font size, lines wrapping at the rect's width.</summary>
    internal static class GlyphQuads
    {
        internal static void Fill(VertexHelper vh, Rect r, string visible, float fontSize, float lineSpacing, Color color)
        {
            vh.Clear();
            var advance = fontSize * 0.5f;
            Color32 c = color;
            foreach (var (i, x, y) in Layout(r, visible, fontSize, lineSpacing))
            {
                if (char.IsWhiteSpace(visible[i])) continue;
                var start = vh.currentVertCount;
                vh.AddVert(new Vector3(x, y - fontSize), c, new Vector2(0, 0));
                vh.AddVert(new Vector3(x, y), c, new Vector2(0, 1));
                vh.AddVert(new Vector3(x + advance, y), c, new Vector2(1, 1));
                vh.AddVert(new Vector3(x + advance, y - fontSize), c, new Vector2(1, 0));
                vh.AddTriangle(start, start + 1, start + 2);
                vh.AddTriangle(start + 2, start + 3, start);
            }
        }

        /// <summary>The index of the character whose cell (advance wide, a line high) holds the point, or -1.</summary>
        internal static int CharacterAt(Rect r, string visible, float fontSize, float lineSpacing, Vector2 point)
        {
            foreach (var (i, x, y) in Layout(r, visible, fontSize, lineSpacing))
                if (point.x >= x && point.x < x + fontSize * 0.5f && point.y <= y && point.y > y - fontSize * lineSpacing)
                    return i;
            return -1;
        }

        /// <summary>
        /// Each character but a line break with the top-left corner of its cell: fixed-width
        /// characters, half the font size wide, from the rectangle's top left, wrapped at its width.
        /// </summary>
        private static IEnumerable<(int, float, float)> Layout(Rect r, string visible, float fontSize, float lineSpacing)
        {
            var advance = fontSize * 0.5f;
            float x = r.xMin, y = r.yMax;
            for (var i = 0; i < visible.Length; i++)
            {
                var ch = visible[i];
                if (ch == '\n' || (r.width > 0 && x + advance > r.xMax + 0.001f && x > r.xMin))
                {
                    x = r.xMin;
                    y -= fontSize * lineSpacing;
                    if (ch == '\n') continue;
                }
                yield return (i, x, y);
                x += advance;
            }
        }
    }

    /// <summary>Rich-text tag handling shared by the text stand-ins: a tag is &lt;name&gt;, &lt;name=value&gt;,
    /// &lt;name="value"&gt; or &lt;/name&gt; where name is made of letters, '-' and '_'; anything else is text.</summary>
    internal static class RichText
    {
        /// <summary>The length of the tag that starts at index, or 0 when no tag starts there.</summary>
        internal static int TagLength(string s, int index)
        {
            if (s[index] != '<') return 0;
            var i = index + 1;
            if (i < s.Length && s[i] == '/') i++;
            var nameStart = i;
            while (i < s.Length && (char.IsLetter(s[i]) || s[i] == '-' || s[i] == '_')) i++;
            if (i == nameStart && !(i < s.Length && s[i] == '>' && s[index + 1] == '/')) return 0;
            var inQuotes = false;
            for (; i < s.Length; i++)
            {
                if (s[i] == '"') inQuotes = !inQuotes;
                else if (s[i] == '<' && !inQuotes) return 0;
                else if (s[i] == '>' && !inQuotes) return i - index + 1;
            }
            return 0;
        }

        internal static string Strip(string s)
        {
            if (string.IsNullOrEmpty(s) || s.IndexOf('<') < 0) return s ?? string.Empty;
            var sb = new StringBuilder(s.Length);
            for (var i = 0; i < s.Length;)
            {
                var tag = TagLength(s, i);
                if (tag > 0)
                {
                    i += tag;
                    continue;
                }
                sb.Append(s[i]);
                i++;
            }
            return sb.ToString();
        }
    }
}
