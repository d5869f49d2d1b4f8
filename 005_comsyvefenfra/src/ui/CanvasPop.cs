/*
 * Temporarily lifts this object's rendering above other UI. While PopTime counts down, a Canvas on
 * the object overrides sorting with the UIOverlay layer and order 101; the Canvas is the existing
 * one or one added here. When time runs out, an existing Canvas gets its saved sorting back, an
 * added one is destroyed, and the component removes itself.
 */
using UnityEngine;

namespace com.syvefen.fra.ui {
	public class CanvasPop : MonoBehaviour {

        private Canvas _canvas;

		public float PopTime = 3f;

        /// <summary>
        /// These four fields hold the sorting of a Canvas that was already on the object, so that
        /// it can be put back on expiry.
        /// </summary>
        private bool _overridingExistingCanvas = false;
        private bool _overridingoverride = false;
        private string _overridingLayerName = string.Empty;
        private int _overridingSortingOrder = -1;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (this.PopTime > 0)
            {
                // The Canvas setup runs only on the first frame with time left. A PopTime of 0 or
                // less at start leaves the object untouched.
                if (_canvas == null)
                {
                    _canvas = this.gameObject.GetComponent<Canvas>();
                    if (_canvas != null)
                    {
                        _overridingExistingCanvas = true;
                        _overridingoverride = _canvas.overrideSorting;
                        _overridingLayerName = _canvas.sortingLayerName;
                        _overridingSortingOrder = _canvas.sortingOrder;
                    }
                    else
                    {
                        _canvas = this.gameObject.AddComponent<Canvas>();
                    }

                    _canvas.overrideSorting = true;
                    _canvas.sortingLayerName = "UIOverlay";
                    _canvas.sortingOrder = 101;
                }

                this.PopTime -= Time.deltaTime;
                if (this.PopTime < 0)
                {
                    if (_overridingExistingCanvas)
                    {
                        _canvas.overrideSorting = _overridingoverride;
                        _canvas.sortingLayerName = _overridingLayerName;
                        _canvas.sortingOrder = _overridingSortingOrder;
                    }
                    else
                    {
                        GameObject.Destroy(_canvas);
                    }

                    GameObject.Destroy(this);
                }
            }
        }
	}

}
