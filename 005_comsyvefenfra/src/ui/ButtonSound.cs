/*
 * Hooks the first Button found on this object or its children so that each click plays a copy of
 * the ClickSound AudioSource, when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class ButtonSound : MonoBehaviour
    {
        /// <summary>
        /// All ButtonSound instances share this copy: the first click that has a ClickSound creates
        /// it at the main camera, and later clicks reuse it.
        /// </summary>
        private static AudioSource _clickSound = null;

        public AudioSource ClickSound = null;

        // Use this for initialization
        void Start()
        {
            Button button = this.gameObject.GetComponentInChildren<Button>();
            button.onClick.AddListener(AutomatedOnClick);
        }

        public void AutomatedOnClick()
        {
            if (ClickSound)
            {
                if (_clickSound == null)
                {
                    _clickSound = Instantiate<AudioSource>(ClickSound);
                    _clickSound.transform.position = Camera.main.transform.position;
                }

                if (_clickSound && _clickSound.enabled)
                {
                    _clickSound.Play();
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
