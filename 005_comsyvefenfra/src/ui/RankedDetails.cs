/*
 * Field holder for a row's detail panel, filled and toggled by the ranked row elements.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class RankedDetails : MonoBehaviour
    {
        public Image Sawblade;

        public Text Legendary1;
        public Text Legendary2;
        public Text Legendary3;

        public Text LeftLabels;
        public Text RightLabel;
    }
}
