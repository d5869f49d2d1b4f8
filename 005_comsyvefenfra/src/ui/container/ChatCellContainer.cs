/*
 * Holds references to a chat cell's header, message and timestamp texts and its player icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui.container
{
    public class ChatCellContainer : MonoBehaviour
    {
        public Text HeaderText;
        public Text PrimaryText;
        public Text TimestampText;
        public Image PlayerIcon;

    } 
}
