// Stand-in for TextMeshPro: the text components. They keep their text and style and draw nothing;
// bounds is estimated from the text's lines and font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                    return;
                m_text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Bounds bounds
        {
            get
            {
                if (string.IsNullOrEmpty(m_text))
                    return new Bounds();
                var lines = m_text.Split('\n');
                var longest = 0;
                foreach (var line in lines)
                    longest = Math.Max(longest, line.Length);
                return new Bounds(Vector3.zero, new Vector3(longest * m_fontSize * 0.5f, lines.Length * m_fontSize * 1.2f, 0f));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
