// Stand-in for TextMeshPro: TMP_Text and TextMeshProUGUI (text, rich-text links, sizes measured from the text at half an em per character), TMP_TextUtilities, TMP_SelectionCaret.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkTextfirstCharacterIndex, linkTextLength;
        internal string Id;
        public string GetLinkID() => Id ?? "";
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        internal const float Advance = 0.5f, LineHeight = 1.2f;
        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z]+)(?:=""?([^"">]*)""?)?[^>]*>");
        [SerializeField] protected string m_text = "";
        [SerializeField] private float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string value) => text = value;
        /// <summary>Recomputes the padding of the text's mesh for its material; nothing is drawn here.</summary>
        public void UpdateMeshPadding() { }
        public bool richText { get; set; } = true;
        public float fontSizeMax { get; set; } = 72f;
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        /// <summary>The text as shown: rich-text tags removed.</summary>
        internal string Shown => richText ? Tag.Replace(m_text, "") : m_text;
        private string[] Lines => Shown.Split('\n');

        private Vector2 Measure(float size)
        {
            string[] lines = Lines;
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * Advance * size, Shown.Length == 0 ? 0f : lines.Length * LineHeight * size);
        }

        public virtual float preferredWidth => Measure(fontSize).x;
        public virtual float preferredHeight => Measure(fontSize).y;
        public Vector2 GetPreferredValues() => Measure(fontSize);

        /// <summary>
        /// Rebuilt from the text on every read, unlike TextMeshPro, which keeps one TMP_TextInfo
        /// filled during mesh generation, so changes made to the returned object are lost.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var info = new TMP_TextInfo();
                if (!richText) return info;
                var links = new List<TMP_LinkInfo>();
                var shown = new StringBuilder();
                int last = 0, open = -1;
                string id = null;
                foreach (Match m in Tag.Matches(m_text))
                {
                    shown.Append(m_text, last, m.Index - last);
                    last = m.Index + m.Length;
                    if (!m.Groups[2].Value.Equals("link", StringComparison.OrdinalIgnoreCase)) continue;
                    if (m.Groups[1].Value == "") { open = shown.Length; id = m.Groups[3].Value; }
                    else if (open >= 0)
                    {
                        links.Add(new TMP_LinkInfo { textComponent = this, Id = id, linkTextfirstCharacterIndex = open, linkTextLength = shown.Length - open });
                        open = -1;
                    }
                }
                info.linkInfo = links.ToArray();
                info.linkCount = links.Count;
                return info;
            }
        }

        /// <summary>The local rectangle of the shown character at an index: lines from the top left, half an em per character.</summary>
        internal Rect CharacterRect(int index)
        {
            string shown = Shown;
            int line = 0, column = 0;
            for (int i = 0; i < index && i < shown.Length; i++)
                if (shown[i] == '\n') { line++; column = 0; } else column++;
            float size = fontSize;
            Rect r = rectTransform.rect;
            return new Rect(r.xMin + column * Advance * size, r.yMax - (line + 1) * LineHeight * size, Advance * size, LineHeight * size);
        }

        internal override string Describe() => "\"" + Shown + "\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_SelectionCaret : MaskableGraphic { }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under a screen point, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // The camera argument is ignored: the screen point is taken straight as a world point,
            // whereas TextMeshPro uses the camera to map it onto the text's plane.
            Vector2 local = text.rectTransform.InverseTransformPoint(position);
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                for (int c = 0; c < links[i].linkTextLength; c++)
                    if (text.CharacterRect(links[i].linkTextfirstCharacterIndex + c).Contains(local)) return i;
            return -1;
        }
    }

    public static class TMPro_ExtensionMethods
    {
        public static string ArrayToString(this char[] chars) => new string(chars);
    }
}
