/*
 * Groups a polaroid's layout element, transform, button and input field as public,
 * inspector-assignable component references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui 
{
    public class CoolMomentsElement : MonoBehaviour
    {
        public LayoutElement LayoutElement;
        public Transform PolaroidTransform;
        public Button PolaroidButton;
        public InputField PolaroidInputField;
    }
}
