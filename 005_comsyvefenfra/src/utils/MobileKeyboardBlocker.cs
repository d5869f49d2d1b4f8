/*
 * Removes its own GameObject on non-mobile platforms. On mobile it disables the InputField on its
 * parent, if there is one, so that field no longer handles input itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.utils{
    public class MobileKeyboardBlocker : MonoBehaviour {
        internal void Awake ()
        {
            if (!Application.isMobilePlatform)
            {
                Destroy(gameObject);
                return;
            }

            if( transform.parent != null)
            {
                InputField field = transform.parent.GetComponent<InputField>();
                if (field != null)
                {
                    field.enabled = false;
                }
            }
        }
    }
}
