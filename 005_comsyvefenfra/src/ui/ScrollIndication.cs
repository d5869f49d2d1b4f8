/*
 * Moves this object each frame to a point between the ChangeScene markers of the pages on either
 * side of the current scroll value. With a scroll of 1.25 it looks up the markers whose Scroll is
 * 1 and 2 and places itself a quarter of the way from the first to the second. If only one is
 * found it sits on that one, and with neither it falls back to HomeTransform.
 */
using System.Linq;
using com.syvefen.fra.globals;
using UnityEngine;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
    public class ScrollIndication : MonoBehaviour
    {
        public Transform HomeTransform = null;

        void UpdateCanvasPosition()
        {
            transform.position = GetPosition();
        }

        private Vector3 GetPosition()
        {
            var targetScroll = SceneController.Instance.GetScrollRectScroll();
            float prevScene = Mathf.Floor(targetScroll);
            float nextScene = Mathf.Ceil(targetScroll);

            ChangeScene prevInfo = null;
            ChangeScene nextInfo = null;

            // On an exact page, floor and ceil match the same marker, so the lerp returns that
            // marker's position; if several markers share a value, the last one wins.
            int i = -1;
            while (++i < SceneController.Instance.ScrollInfo.Count)
            {
                if (Mathf.Approximately(SceneController.Instance.ScrollInfo[i].Scroll, prevScene))
                {
                    prevInfo = SceneController.Instance.ScrollInfo[i];
                }
                if (Mathf.Approximately(SceneController.Instance.ScrollInfo[i].Scroll, nextScene))
                {
                    nextInfo = SceneController.Instance.ScrollInfo[i];
                }
            }

            if (prevInfo && nextInfo)
            {
                var dirFromPrevToNext = nextInfo.transform.position - prevInfo.transform.position;
                return prevInfo.transform.position + dirFromPrevToNext * (targetScroll - prevScene);
            }
            else if (nextInfo)
            {
                return nextInfo.transform.position;
            }
            else if (prevInfo)
            {
                return prevInfo.transform.position;
            }

            return HomeTransform.position;
        }

        public void Update()
        {
            UpdateCanvasPosition();
        }
    }
}
