/*
 * Shows a header and three prize strings, and closes by destroying its own GameObject when OK,
 * Cancel or the closing panel is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class ArenaRunPrizeDialogue : MonoBehaviour
    {
        public Text Header;

        public Text LeftText;
        public Text CenterText;
        public Text RightText;

        public Button OkButton;
        public Button CancelButton;
        public Button ClosingPanel;

        // Use this for initialization
        public void Setup(string header, string leftPrize, string centerPrize, string rightPrize)
        {
            // Each call adds another listener to all three buttons, and any of them destroys the
            // dialogue.
            Header.text = header;
            CancelButton.onClick.AddListener(DestroyDialogue);
            ClosingPanel.onClick.AddListener(DestroyDialogue);

            this.OkButton.onClick.AddListener(DestroyDialogue);
            LeftText.text = leftPrize;
            CenterText.text = centerPrize;
            RightText.text = rightPrize;
        }

        void DestroyDialogue()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
