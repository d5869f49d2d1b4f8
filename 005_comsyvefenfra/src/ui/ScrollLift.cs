/*
 * Raises a page element by up to Lift units as the scroll view nears its page, following a half
 * sine over the half page on either side.
 */
using com.syvefen.fra.globals;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class ScrollLift : MonoBehaviour
    {
        public float Lift = 30f;

        private float _myScroll = 0f;
        private float _currentScroll = 0f;
        private Vector2 _pos = Vector2.zero;
        private float _startY = 0f;
        private float _myY;

        private RectTransform _rt;

        public void Awake()
        {
            _rt = GetComponent<RectTransform>();
            _startY = _rt.anchoredPosition.y;
            // The page value is read once from the parent ChangeScene.
            _myScroll = GetComponentInParent<ChangeScene>().Scroll;
        }

        public void Start()
        {

        }

        public void Update()
        {
            _currentScroll = SceneController.Instance.GetScrollRectScroll();

            // A NaN scroll logs an error and leaves the position unchanged for that frame.
            if (float.IsNaN(_myScroll) || float.IsNaN(_currentScroll))
            {
                Debug.LogError("ScrollLift float is NaN _myScroll " + float.IsNaN(_myScroll) + " _currentScroll " + float.IsNaN(_currentScroll));
                return;
            }

            var dist = _myScroll - _currentScroll;
            // sin((dist + 0.5)π): dist 0 gives the full 30, dist ±0.25 about 21.2, and ±0.5 gives
            // 0, so the lift fades out smoothly before the cutoff.
            if (Mathf.Abs(dist) < 0.5f)
            {
                float value = Mathf.Sin((dist + 0.5f) * Mathf.PI);
                _myY = value * Lift;
            }
            else
            {
                _myY = 0f;
            }

            _pos = _rt.anchoredPosition;
            _pos.y = _myY + _startY;
            _rt.anchoredPosition = _pos;
        }
    }
}
