using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class SetCanvasCamera : MonoBehaviour
    {
        private Canvas _canvas;
        public string OverrideSortingLayerName;
        // Use this for initialization.
        void Start()
        {
            _canvas = GetComponent<Canvas>();
            _canvas.worldCamera = Camera.main;
            // An empty override falls back to the sorting layer named like this object's layer,
            // which must exist as a sorting layer.
            if (!string.IsNullOrEmpty(OverrideSortingLayerName))
                _canvas.sortingLayerName = OverrideSortingLayerName;
            else
                _canvas.sortingLayerName = LayerMask.LayerToName(gameObject.layer);
            // Distance from the camera at which a Screen Space - Camera canvas is drawn.
            _canvas.planeDistance = 3;

            // set all overriding child canvases still on the default layer
            // to the sorting layer of this canvas
            Canvas[] childCanvas = GetComponentsInChildren<Canvas>();
            foreach (Canvas c in childCanvas)
            {
                // Only overriding children left on "Default" are moved, so child canvases given
                // their own layer keep it.
                if (c.overrideSorting && c.sortingLayerName == "Default")
                {
                    c.sortingLayerName = _canvas.sortingLayerName;
                }
            }
        }
    }
}
