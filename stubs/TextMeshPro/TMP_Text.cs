// Stand-in for TextMesh Pro (TMPro): text components hold their text and font settings; nothing is drawn. With no
// font to measure, a preferred size counts characters: each half the font size wide, each line 1.2 font sizes high.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected bool m_autoSizeTextContainer;
        public virtual string text { get => m_text; set => m_text = value; }
        [SerializeField] protected Material m_sharedMaterial;
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public Material fontSharedMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public virtual bool autoSizeTextContainer { get => m_autoSizeTextContainer; set => m_autoSizeTextContainer = value; }

        // The characters up to the array's end or its first '\0'.
        public void SetCharArray(char[] sourceText)
        {
            if (sourceText == null) { text = ""; return; }
            int length = Array.IndexOf(sourceText, '\0');
            text = new string(sourceText, 0, length < 0 ? sourceText.Length : length);
        }

        public float preferredWidth => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).x;
        public float preferredHeight => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).y;

        // The text's size with its lines wrapped to the width.
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            float advance = m_fontSize * 0.5f;
            int perLine = float.IsInfinity(width) || advance <= 0f ? int.MaxValue : Math.Max(1, (int)(width / advance));
            int longest = 0, lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                lines += line.Length <= perLine ? 1 : (line.Length + perLine - 1) / perLine;
                longest = Math.Max(longest, Math.Min(line.Length, perLine));
            }
            return new Vector2(longest * advance, lines * m_fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
