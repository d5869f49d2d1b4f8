/*
 * Moves child transforms for parallax. Each frame, the change in the static Reference since the
 * last frame is applied to every transform with nonzero z, scaled by PerspectiveSpeed divided by
 * z.
 */
using UnityEngine;

namespace com.syvefen.fra.scenes
{
    public class Background : MonoBehaviour 
    {
        public static Vector3 Reference = Vector3.zero;
        public float Debug = 1f;
        Transform[] _list;
        Vector3 _current = Vector3.zero;

        public float PerspectiveSpeed = 1f;

        public void Awake()
        {
            _list = GetComponentsInChildren<Transform>();
        }

        public void Start() 
        {
        }

        public void Update() 
        {
            UpdateDebug();
            UpdateChildren();
        }

        void UpdateChildren()
        {
            Vector3 delta = Reference - _current;
            int index = -1;
            while (++index < _list.Length)
            {
                if (_list[index].position.z != 0)
                {
                    // With PerspectiveSpeed 1, a 1-unit Reference step moves a z=2 child by 0.5
                    // and a z=4 child by 0.25; a negative z moves the opposite way.
                    _list[index].position += delta * (1f/_list[index].position.z * PerspectiveSpeed);
                }
            }
            _current = Reference;
        }
        void UpdateDebug()
        {
            if (Debug == 0)
            {
                return;
            }
            Reference += Vector3.right * Debug;
        }

    }
}
