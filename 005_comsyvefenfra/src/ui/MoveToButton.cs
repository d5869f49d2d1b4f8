/*
 * On click, moves every object in Affected so that its world X and/or Y matches this object's, as
 * chosen by the X and Y flags. All other axes keep their current values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class MoveToButton : MonoBehaviour
    {
        public bool X;
        public bool Y;
        public List<GameObject> Affected = new List<GameObject>();

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        /// <summary>
        /// With both flags off, each object's position is written back unchanged.
        /// </summary>
        public void OnClick()
        {
            for (int i = 0; i < Affected.Count; i++)
            {
                var newPos = Affected[i].transform.position;
                if (X)
                {
                    newPos.x = transform.position.x;
                }

                if (Y)
                {
                    newPos.y = transform.position.y;
                }

                Affected[i].transform.position = newPos;
            }
        }
    }
}
