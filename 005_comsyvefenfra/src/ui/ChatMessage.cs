/*
 * Sizes a chat row once at start, setting its LayoutElement's preferred height to the MessageText
 * child's preferred text height plus 50.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class ChatMessage : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            float height = this.transform.Find("MessageText").GetComponent<Text>().preferredHeight + 50;

            this.gameObject.GetComponent<LayoutElement>().preferredHeight = height;
        }
    }
}
