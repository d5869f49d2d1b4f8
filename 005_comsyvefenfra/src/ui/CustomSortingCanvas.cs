/*
 * Adds its own Canvas with sorting override and a raycaster, then copies the configured layer and
 * order onto it every frame.
 */
using UnityEngine;
using com.syvefen.fra;
using UnityEngine.UI;
using com.syvefen.fra.config;
using com.syvefen.fra.model;

namespace com.syvefen.fra.ui
{
    public class CustomSortingCanvas : MonoBehaviour
    {
        public string SortingLayer;
        public int SortOrder;

        private Canvas _canvas;
        internal void Awake()
        {
            _canvas = gameObject.AddComponent<Canvas>();
            _canvas.overrideSorting = true;
            gameObject.AddComponent<GraphicRaycaster>();
        }

        /// <summary>
        /// Reapplied each frame, so changes to the public fields take effect at runtime.
        /// </summary>
        internal void Update()
        {
            _canvas.sortingLayerName = SortingLayer;
            _canvas.sortingOrder = SortOrder;
        }
    }
}
