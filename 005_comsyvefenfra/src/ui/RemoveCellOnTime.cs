/*
 * Destroys its GameObject after AutoDeleteCellTime seconds (4 by default), counting down by
 * Time.deltaTime each frame; a value of zero or less destroys it on the first Update.
 */
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class RemoveCellOnTime : MonoBehaviour
    {

        public float AutoDeleteCellTime = 4f;

        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            if (AutoDeleteCellTime > 0f)
            {
                AutoDeleteCellTime = Mathf.Clamp(AutoDeleteCellTime -= Time.deltaTime, 0f, AutoDeleteCellTime);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
