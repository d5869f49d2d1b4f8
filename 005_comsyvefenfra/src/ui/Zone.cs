/*
 * Animates a collapsible panel between closed and open heights. Clicks toggle Open and flip the
 * button arrow. Update then eases the height toward the matching target each frame and shows the
 * next-zone label only when the height is above 370.
 */
using com.syvefen.fra.globals;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class Zone : MonoBehaviour {
        const float RequiredHeightToShowNextZoneLabel = 370;

        RectTransform _rect;
        public Button Button;
        public Text TimeToNextZone;
        float _target;
        float _current;
        public float ClosedTarget = 100;
        public float OpenTarget = 400;
        public float Speed = 2;

        public bool Open { get; private set; }
        /// <summary>
        /// The argument is not used; the Button field is the one rotated.
        /// </summary>
        public void OnClick(Button button)
        {
            OnClick();
        }
        public void UpdateButton(Button button)
        {
            Vector3 euler = button.transform.eulerAngles;
            euler.z = Open ? 180 : 0;
            button.transform.eulerAngles = euler;
        }

        public void OnClick()
        {
            Open = !Open;
            UpdateButton(Button);
        }

        public void Close() {
            Open = false;
            UpdateButton(Button);
        }

        public void Awake()
        {
            _rect = GetComponent<RectTransform>();
            // Snaps to the starting height so nothing animates on the first frame.
            _target = Open ? OpenTarget : ClosedTarget;
            _current = _target;
        }

        public void Start()
        {
            
        }

         public void Update()
        {
            _target = Open ? OpenTarget : ClosedTarget;
            if (_target != _current)
            { 
            float delta = _target - _current;
            // Closes a fraction of the gap each frame. From 100 to 400 with Speed 2 and a 0.02 s
            // frame, the height goes to 112. The clamp stops overshoot when a long frame makes
            // that fraction exceed one.
            _current += delta * Time.deltaTime * Speed;
            _current = Mathf.Clamp(_current, ClosedTarget, OpenTarget);
             _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _current);
            }

            TimeToNextZone.enabled = _current > RequiredHeightToShowNextZoneLabel;
        }
    } 
}
