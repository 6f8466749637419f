// Stand-in for Unity UI (UnityEngine.UI Image and Text, UnityEngine.TextAnchor). Nothing is
// drawn: a Text shown on an active object that gets a new text prints "[ui] <object>: <text>".
using System;

namespace UnityEngine
{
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
        LowerRight
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public bool fillClockwise
        {
            get { return m_FillClockwise; }
            set { m_FillClockwise = value; }
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] Color m_Color = new Color(0.196f, 0.196f, 0.196f, 1f);
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] int m_FontSize = 14;

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                if (gameObject.m_InScene && gameObject.activeInHierarchy)
                {
                    Debug.Write(Console.Out, "[ui] " + gameObject.name + ": " + value);
                }
            }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        /// <summary>
        /// This stub has only a setter here, while Unity's fontSize can also be read.
        /// </summary>
        public int fontSize
        {
            set { m_FontSize = value; }
        }

        public float preferredWidth
        {
            // This stub gives a rough estimate of half the font size per character. Unity measures
            // the string with the font.
            get { return (m_Text == null ? 0 : m_Text.Length) * m_FontSize * 0.5f; }
        }
    }
}
