/*
 * Passes drag and scroll events from an object under an InputField on to the nearest parent
 * ScrollRect, so dragging over the field still scrolls the list, and Activate focuses and selects
 * that field when called. Both references are found in Awake, so this object must sit directly
 * under an InputField inside a ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace com.syvefen.fra.utils
{
    public class ActivateInputField : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler, IScrollHandler
    {
        private InputField _field;
        private ScrollRect _scroll;

        void Awake()
        {
            _field = transform.parent.GetComponent<InputField>();
            _scroll = GetComponentInParent<ScrollRect>();
        }

        public void Activate()
        {
            _field.ActivateInputField();
            _field.Select();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _scroll.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _scroll.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _scroll.OnEndDrag(eventData);
        }
        public void OnScroll(PointerEventData eventData)
        {
            _scroll.OnScroll(eventData);
        }
    }
}
