/*
 * Publishes the serialized GUIStyle through the static Style field during Awake, so code without a
 * reference to this component can reach it.
 */
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class GUIStyleDebug : MonoBehaviour
    {
        public static GUIStyle Style = null;
        public GUIStyle        text;

        public void Awake()
        {
            // A null style leaves any earlier value in place; otherwise the last instance to run
            // Awake wins.
            if (this.text != null)
            {
                Style = this.text;
            }
        }

        public void Start()
        {
        }

        public void Update()
        {
        }
    }
}
