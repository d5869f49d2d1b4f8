// Stand-in for the Unity engine (headless): selectable UI controls (Button, Toggle, InputField, ScrollRect) as state
// holders; a button's click event really calls its listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f)
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        Image m_Image;
        /// The image it tints; by default the one on its own object, as Unity sets it up.
        public Image image { get { return m_Image ? m_Image : (m_Image = GetComponent<Image>()); } set { m_Image = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        // Read-only, so that a copy made by Instantiate gets its own event rather than the original's listeners.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool isFocused { get; private set; }

        /// Takes the keyboard focus when the field can be typed in.
        public void ActivateInputField() { isFocused = interactable && isActiveAndEnabled; }
        public void Select() { ActivateInputField(); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public bool horizontal = true;
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        /// Headless there is no drag movement, so the content never has speed.
        public Vector2 velocity { get; set; }

        public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }
}
