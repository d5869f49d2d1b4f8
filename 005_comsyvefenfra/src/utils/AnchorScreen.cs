/*
 * Keeps the object at a fixed place on screen. Start turns ScreenPosition from fractions of the
 * screen into pixels, and its depth into distance from the camera, so Camera.main must exist then.
 * Each LateUpdate, while Active and a main camera exists, it then moves the object to that screen
 * point in world space; for example x 0.5 on a 1080-pixel-wide view becomes 540.
 */
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class AnchorScreen : VisualActivator
    {

        public Vector3 ScreenPosition = new Vector2();

        public void Awake()
        {
        }

        public void Start()
        {
            ScreenPosition.x *= Camera.main.pixelWidth; ;
            ScreenPosition.y *= Camera.main.pixelHeight;
            ScreenPosition.z += -Camera.main.transform.position.z;
        }

        public void LateUpdate()
        {
            if (Active && Camera.main != null)
            {
                var screenPosition = transform.position;
                screenPosition = Camera.main.ScreenToWorldPoint(ScreenPosition);
                transform.position = screenPosition;
            }
        }
    }
}
