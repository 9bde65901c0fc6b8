// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): graphics
// holding a string and its settings. textInfo is worked out from the text when read: the parsed
// characters (rich-text tags removed) and the <link="id">...</link> tags, listed in linkInfo.
// The mesh has one quad per visible character (see UnityEngine.UI.GlyphQuads); nothing is drawn.
// FindIntersectingLink finds a link's characters in that same layout.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected Vector4 m_margin;

        [NonSerialized] private TMP_TextInfo m_textInfo;
        [NonSerialized] private string m_parsedFor;
        [NonSerialized] private string m_parsedText = string.Empty;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text == value) return;
                m_text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public float fontSize
        {
            get => m_fontSize;
            set
            {
                if (m_fontSize == value) return;
                m_fontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public float fontSizeMin
        {
            get => m_fontSizeMin;
            set => m_fontSizeMin = value;
        }

        public float fontSizeMax
        {
            get => m_fontSizeMax;
            set => m_fontSizeMax = value;
        }

        /// <summary>
        /// Only stored here: this stub never fits the size between fontSizeMin and fontSizeMax.
        /// When this is on, TMP changes fontSize so that the text fits.
        /// </summary>
        public bool enableAutoSizing
        {
            get => m_enableAutoSizing;
            set
            {
                m_enableAutoSizing = value;
                SetVerticesDirty();
            }
        }

        public bool richText
        {
            get => m_isRichText;
            set
            {
                if (m_isRichText == value) return;
                m_isRichText = value;
                SetVerticesDirty();
            }
        }

        public bool enableWordWrapping
        {
            get => m_enableWordWrapping;
            set
            {
                m_enableWordWrapping = value;
                SetVerticesDirty();
            }
        }

        public float lineSpacing
        {
            get => m_lineSpacing;
            set
            {
                m_lineSpacing = value;
                SetVerticesDirty();
            }
        }

        public float characterSpacing
        {
            get => m_characterSpacing;
            set
            {
                m_characterSpacing = value;
                SetVerticesDirty();
            }
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set
            {
                m_maxVisibleCharacters = value;
                SetVerticesDirty();
            }
        }

        public bool isRightToLeftText
        {
            get => m_isRightToLeft;
            set
            {
                m_isRightToLeft = value;
                SetVerticesDirty();
            }
        }

        public Vector4 margin
        {
            get => m_margin;
            set
            {
                m_margin = value;
                SetVerticesDirty();
            }
        }

        /// <summary>The text's characters and links, worked out again whenever the text has changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                Parse();
                return m_textInfo;
            }
        }

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText()
        {
            Parse();
            return m_parsedText;
        }

        /// <summary>
        /// This stub makes every character half the font size wide, whatever the glyph, while TMP
        /// measures each glyph from the font asset. Example: 36-point text gives 18 per character,
        /// so a longest line of 10 parsed characters gives a preferredWidth of 180.
        /// </summary>
        private float Advance => m_fontSize * 0.5f;

        public float preferredWidth
        {
            get
            {
                var widest = 0;
                foreach (var line in GetParsedText().Split('\n')) widest = Math.Max(widest, line.Length);
                return widest * Advance;
            }
        }

        /// <summary>
        /// Only link and br tags have an effect here; every other tag is removed from the parsed
        /// text and ignored. TMP applies tags such as bold, color and size.
        /// </summary>
        private void Parse()
        {
            var source = m_text ?? string.Empty;
            var key = (m_isRichText ? "1" : "0") + source;
            if (m_textInfo != null && m_parsedFor == key) return;
            m_parsedFor = key;
            m_textInfo ??= new TMP_TextInfo(this);
            m_textInfo.Clear();

            var parsed = new StringBuilder(source.Length);
            var links = new List<TMP_LinkInfo>();
            var openLink = -1;
            for (var i = 0; i < source.Length;)
            {
                var tag = m_isRichText ? RichText.TagLength(source, i) : 0;
                if (tag == 0)
                {
                    parsed.Append(source[i]);
                    i++;
                    continue;
                }
                var body = source.Substring(i + 1, tag - 2);
                if (body.StartsWith("link", StringComparison.OrdinalIgnoreCase) && (body.Length == 4 || body[4] == '='))
                {
                    if (openLink >= 0) links[openLink] = links[openLink].Closed(parsed.Length);
                    var idStart = body.Length > 4 ? 5 : 4;
                    var idLength = body.Length - idStart;
                    if (idLength >= 2 && (body[idStart] == '"' || body[idStart] == '\'') && body[idStart + idLength - 1] == body[idStart])
                    {
                        idStart++;
                        idLength -= 2;
                    }
                    links.Add(new TMP_LinkInfo(this, i + 1 + idStart, body.Substring(idStart, idLength), parsed.Length));
                    openLink = links.Count - 1;
                }
                else if (body.Equals("/link", StringComparison.OrdinalIgnoreCase) && openLink >= 0)
                {
                    links[openLink] = links[openLink].Closed(parsed.Length);
                    openLink = -1;
                }
                else if (body.Equals("br", StringComparison.OrdinalIgnoreCase))
                {
                    parsed.Append('\n');
                }
                i += tag;
            }
            if (openLink >= 0) links[openLink] = links[openLink].Closed(parsed.Length);

            m_parsedText = parsed.ToString();
            m_textInfo.Fill(m_parsedText, links);
        }

        /// <summary>
        /// Word wrapping, character spacing and the right-to-left setting are not passed to the
        /// layout here, so they change nothing drawn or hit-tested, unlike in TMP.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh) => GlyphQuads.Fill(vh, TextRect, VisibleText, m_fontSize, 1 + m_lineSpacing / 100f, color);

        /// <summary>The parsed character laid out under a local point of the rectangle, or -1.</summary>
        internal int CharacterAt(Vector2 local) => GlyphQuads.CharacterAt(TextRect, VisibleText, m_fontSize, 1 + m_lineSpacing / 100f, local);

        private string VisibleText
        {
            get
            {
                var visible = GetParsedText();
                return visible.Length > m_maxVisibleCharacters && m_maxVisibleCharacters >= 0 ? visible.Substring(0, m_maxVisibleCharacters) : visible;
            }
        }

        private Rect TextRect
        {
            get
            {
                var r = GetPixelAdjustedRect();
                return new Rect(r.x + m_margin.x, r.y + m_margin.w, r.width - m_margin.x - m_margin.z, r.height - m_margin.y - m_margin.w);
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>What the text is made of: parsed characters, words, lines and links.</summary>
    [Serializable]
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent) => this.textComponent = textComponent;

        public void Clear()
        {
            characterCount = 0;
            spaceCount = 0;
            wordCount = 0;
            linkCount = 0;
            lineCount = 0;
            pageCount = 0;
        }

        internal void Fill(string parsed, List<TMP_LinkInfo> links)
        {
            characterCount = parsed.Length;
            var inWord = false;
            foreach (var ch in parsed)
            {
                if (ch == ' ') spaceCount++;
                var wordChar = char.IsLetterOrDigit(ch) || ch == '\'' || ch == '-';
                if (wordChar && !inWord) wordCount++;
                inWord = wordChar;
            }
            // Only line breaks start a new line here, while TMP also counts the lines made by word
            // wrapping.
            lineCount = parsed.Length == 0 ? 0 : parsed.Split('\n').Length;
            pageCount = lineCount > 0 ? 1 : 0;
            linkCount = links.Count;
            linkInfo = links.ToArray();
        }
    }

    /// <summary>One &lt;link&gt; of a text: its id (from the tag) and the parsed characters it covers.</summary>
    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string _id;

        internal TMP_LinkInfo(TMP_Text owner, int idIndex, string id, int textStart)
        {
            textComponent = owner;
            linkIdFirstCharacterIndex = idIndex;
            linkIdLength = id.Length;
            hashCode = GetHash(id);
            linkTextfirstCharacterIndex = textStart;
            linkTextLength = 0;
            _id = id;
        }

        internal TMP_LinkInfo Closed(int textEnd)
        {
            linkTextLength = Math.Max(0, textEnd - linkTextfirstCharacterIndex);
            return this;
        }

        /// <summary>A stable hash of the id (TMP hashes link ids the same way every run).</summary>
        private static int GetHash(string s)
        {
            var hash = 0;
            foreach (var ch in s) hash = ((hash << 5) + hash) ^ ch;
            return hash;
        }

        public string GetLinkID() => _id ?? string.Empty;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index in textInfo.linkInfo of the link over whose characters the screen position
        /// falls, as the text is laid out in its rectangle; -1 when none is.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, camera, out var local)) return -1;
            var index = text.CharacterAt(local);
            var links = text.textInfo.linkInfo;
            for (var i = 0; i < links.Length; i++)
                if (index >= links[i].linkTextfirstCharacterIndex && index < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength)
                    return i;
            return -1;
        }
    }
}
