// Stand-in for the Unity engine (headless): UI graphics (Graphic, Text, Image, RawImage) as state holders; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        const float LineHeight = 14f * 1.15f;   // Unity's default font size and its line height

        public virtual string text { get; set; } = "";
        public TextAnchor alignment { get; set; }

        /// The height the text asks for: one line per line break (no wrapping is measured headless).
        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(text)) return 0f;
                return (text.Split('\n').Length) * LineHeight;
            }
        }
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
