/*
 * Makes this layout element as tall as its "ChatBubble/Bubble" child. Update watches the bubble's
 * height and, the first time it differs from the last copied value, copies it into minHeight. It
 * then stops watching until SetRefresh re-arms it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class LayoutElementSizeSetter : MonoBehaviour
    {
        RectTransform _toSetSizeFrom;
        LayoutElement _element;
        float _lastSize;
        bool _updated;

        internal void Awake()
        {
            _toSetSizeFrom = transform.Find("ChatBubble/Bubble").GetComponent<RectTransform>();
            _element = GetComponent<LayoutElement>();
        }

        internal void Update()
        {
            if (!_updated)
            {
                // With _lastSize starting at 0, a bubble still 0 tall is skipped; once it reaches,
                // say, 120, minHeight becomes 120 and watching stops.
                if (!Mathf.Approximately(_toSetSizeFrom.sizeDelta.y, _lastSize))
                {
                    _updated = true;
                    RefreshSize();
                }
            }
        }

        private void RefreshSize()
        {
            _lastSize = _toSetSizeFrom.sizeDelta.y;
            _element.minHeight = _lastSize;
        }

        /// <summary>
        /// Only re-arms the watch; if the height hasn't changed since the last copy, nothing is
        /// updated until it does.
        /// </summary>
        public void SetRefresh()
        {
            _updated = false;
        }
    }
}
