/*
 * Turns a layout element into an accordion section. Its minimum height is either initialSize or
 * expandedSize, and expandingObject is shown and made clickable only while expanded. When
 * ToggleExpand opens a section, it collapses the other sections among the parent's first three
 * children and then raises OnExpanded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class ExpandableLayoutElement : MonoBehaviour
    {
        LayoutElement layoutElement;

        public int initialSize;
        public int expandedSize;
        public CanvasGroup expandingObject;
        public bool startExpanded;
        public bool expanded;
        public Action OnExpanded;

        public void Awake()
        {
            layoutElement = GetComponent<LayoutElement>();

            // Only the flag is set here; the layout and canvas group are applied in Start, after
            // every component has run Awake.
            expanded = startExpanded;
        }

        public void Start()
        {
            UpdateExpandedState();
        }

        public void ToggleExpand()
        {
            SetExpand(!expanded);

            if (expanded)
            {
                // Siblings are shrunk and the callback is raised only when opening; toggling
                // closed affects just this element.
                ShrinkSiblings();

                if (OnExpanded != null)
                {
                    OnExpanded();
                }
            }
        }

        public void ShrinkSiblings()
        {
            var selfIdx = transform.GetSiblingIndex();

            // Covers exactly child indices 0 to 2, so the parent needs at least three children,
            // and each of the others must have this component, or GetChild or GetComponent fails.
            for (var i = 0; i < 3; i++)
            {
                if (i != selfIdx)
                {
                    transform.parent.GetChild(i).GetComponent<ExpandableLayoutElement>().SetExpand(false);
                }
            }
        }

        public void SetExpand(bool newState)
        {
            expanded = newState;
            UpdateExpandedState();
        }

        /// <summary>
        /// The expanded and collapsed branches each set height, alpha, raycast blocking and
        /// interactivity, so a hidden section can't catch clicks.
        /// </summary>
        private void UpdateExpandedState()
        {
            if (expanded)
            {
                layoutElement.minHeight = expandedSize;
                expandingObject.alpha = 1.0f;
                expandingObject.blocksRaycasts = true;
                expandingObject.interactable = true;
            }
            else
            {
                layoutElement.minHeight = initialSize;
                expandingObject.alpha = 0.0f;
                expandingObject.blocksRaycasts = false;
                expandingObject.interactable = false;
            }
        }
    }
}
