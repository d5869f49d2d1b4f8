using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
    /// <summary>
    /// A countdown shown on the Text of the same object, written with StringUtils.FormatTime each
    /// frame while enabled. The count runs on even while the text is disabled.
    /// </summary>
    public class TimerText : MonoBehaviour
    {
        private readonly TimeContainer _timeContainer = new TimeContainer(0);
        private Text _text;

        public void SetSecondsRemaining(long seconds)
        {
            _timeContainer.SetSecondsRemaining(seconds);
        }

        public long GetSecondsRemaining()
        {
            return _timeContainer.GetSecondsRemaining();
        }

        private void Update()
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            _text.text = StringUtils.FormatTime(GetSecondsRemaining());
        }
    }
}
