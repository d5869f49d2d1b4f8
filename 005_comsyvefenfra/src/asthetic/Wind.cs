/*
 * Holds the shared foliage sway settings as a lazily created singleton. Instance returns the last
 * Wind that ran Awake, or builds a new GameObject with a Wind component when none is alive.
 * Destroying it clears the slot, so the next access builds another.
 */
using UnityEngine;

namespace com.syvefen.fra.asthetic
{
    public class Wind : MonoBehaviour
    {
        private static Wind _instance = null;

        public static Wind Instance
        {
            get
            {
                if (!_instance)
                {
                    CreateWind();
                }

                return _instance;
            }
        }

        public float Scaling = 0.01f;
        public float Position = 0.01f;
        public float Rotation = 1.0f;
        public float ParallaxScaling = .01f;
        public float ParallaxRotation = 1.0f;
        public float Speed = 1.0f;

        public static bool HasWind()
        {
            return _instance != null;
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        private static void CreateWind()
        {
            if (!_instance)
            {
                // AddComponent runs Awake at once, and Awake already stores the new instance; this
                // assignment stores the same object.
                _instance = new GameObject
                {
                    name = "Foliage Wind"
                }.AddComponent<Wind>();
            }
        }


        private void Start()
        {
        }

        private void Update()
        {
            UpdateScale();
            UpdatePosition();
        }

        private void UpdateScale()
        {
        }

        private void UpdatePosition()
        {
        }


        private void OnDrawGizmos()
        {
            // Marks the object in the Scene view with a one-unit white wire cube.
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(transform.position, Vector3.one);
        }
    }
}
