/*
 * Marks a position on a shared scroll range and notifies an attached scene when the scroll value
 * comes within 0.5 of it, and again when the value moves away. Each anchor adds itself to the
 * static Anchors list on Start and removes itself on OnDestroy, so GetAnchor can find one by its
 * Scroll value. Update polls SceneController's scroll every frame, and _entered makes enter and
 * leave fire once per crossing.
 */
using System.Collections.Generic;
using com.syvefen.fra.globals;
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class ScrollAnchor : MonoBehaviour
    {
        public float Scroll;
        /// <summary>
        /// Records whether the enter callback has fired, so Update raises OnEnterScene and
        /// OnLeaveScene only when the state changes.
        /// </summary>
        private bool _entered;

        public BaseScene ScrollEnterScene;

        public static List<ScrollAnchor> Anchors = new List<ScrollAnchor>();

        public RectTransform RectTransform;

        public void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
        }

        public void Start()
        {
            Anchors.Add(this);
            if (ScrollEnterScene != null && HasCrossedScrollBoundary())
            {
                OnEnterScene();
            }
        }

        public static ScrollAnchor GetAnchor(float scroll)
        {
            for (int i = 0; i < Anchors.Count; i++)
            {
                // Mathf.Approximately compares with a small tolerance; the first registered match
                // wins, and null means no anchor matched.
                if (Mathf.Approximately(Anchors[i].Scroll, scroll))
                {
                    return Anchors[i];
                }
            }

            return null;
        }

        internal void OnDestroy()
        {
            Anchors.Remove(this);
        }

        public void OnEnterScene()
        {
            _entered = true;
            if (ScrollEnterScene)
                ScrollEnterScene.OnEnterScene();
        }

        private void OnLeaveScene()
        {
            _entered = false;
            if (ScrollEnterScene)
                ScrollEnterScene.OnLeaveScene();
        }

        private bool HasCrossedScrollBoundary()
        {
            // With Scroll 2, the anchor counts as entered while the current scroll is strictly
            // between 1.5 and 2.5.
            if (Mathf.Abs(Scroll - SceneController.Instance.GetScrollRectScroll()) < 0.5f)
                return true;
            else
                return false;
        }

        public void Update()
        {
            if (HasCrossedScrollBoundary())
            {
                if (!_entered)
                    OnEnterScene();
            }
            else if (_entered)
                OnLeaveScene();
        }
    }
}
