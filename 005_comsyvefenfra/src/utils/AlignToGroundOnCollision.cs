using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class AlignToGroundOnCollision : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnCollisionEnter2D(Collision2D other)
        {
            if (other.collider)
            {
                // Points the object's up axis along the first contact normal, so it sits flush
                // with the surface it hit.
                gameObject.transform.up = other.contacts[0].normal;
            }
        }
    }
}
