/*
 * Shows one random tip in TipText when the component starts, with the Android tips appended to the
 * regular tips first. The tip comes from the rare list about 2% of the time and from the regular
 * tips otherwise.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    public class TipSection : MonoBehaviour
    {
        #region Fields and Properties

        private int _currentIndex = -1;

        public Text TipText;

        public List<string> Tips;
        public List<string> RareTips;
        public List<string> AndroidTips;
        public List<string> IosTips;

        #endregion
        
        #region Basic Methods

        void Start()
        {
            Tips.AddRange(AndroidTips);

            SetRandomTip();
        }

        #endregion

        public void SetRandomTip()
        {
            // A null or empty Tips list logs a warning and leaves the text unchanged.
            if (Tips == null || Tips.Count == 0)
            {
                Loggers.Config.Warn("No tips found!");
                return;
            }

            List<string> currentTips = Tips;
            if (Random.value < 0.02f) {
                currentTips = RareTips;
            }

            int randomNbr = Random.Range(0, currentTips.Count);
            if (randomNbr == _currentIndex)
                randomNbr = randomNbr + 1 & currentTips.Count;

            TipText.text = currentTips[randomNbr];
        }

    }
}
