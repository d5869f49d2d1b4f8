using com.syvefen.fra.globals;
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.ui {
    public class ScrollScene : MonoBehaviour {

        public float Scroll = 0f; // normalized scroll value at which this scroll is centered

        /// <summary>
        /// A list representing all available scene scrolls
        /// </summary>
        public static List<ScrollScene> ScrollScenes = new List<ScrollScene>();

        private void Awake()
        {
            GetScrollScenesRect();
            // Registered in Awake and removed in OnDestroy, so the static list holds only live
            // scenes.
            ScrollScenes.Add(this);
        }

        private void OnDestroy()
        {
            ScrollScenes.Remove(this);
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Finds the scene scroll with the provided scroll index (centered at)
        /// </summary>
        public static ScrollScene GetScrollScene(float scroll) {
            // Returns the first registered scene whose Scroll matches within float tolerance; null
            // when none matches or the list is empty.
            for(int i = 0; i < ScrollScenes.Count; ++i) {
                if(Mathf.Approximately(ScrollScenes[i].Scroll, scroll)) {
                    return ScrollScenes[i];
                }
            }
            return null;
        }

        private void GetScrollScenesRect()
        {
            // Only the first scene to wake stores its parent ScrollRect; later scenes keep that
            // one even if they sit under another ScrollRect.
            if (SceneController.ScrollScenesRect == null)
            {
                SceneController.ScrollScenesRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
            }
        }

    }
}
