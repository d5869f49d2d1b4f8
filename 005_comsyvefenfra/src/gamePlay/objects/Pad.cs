/*
 * Base class that turns Unity's 2D trigger and collision callbacks into three virtual hooks:
 * OnTouch, OnTouching and OnLeave. Each hook gets the other game object, its rigidbody and a
 * contact normal. Triggers pass a zero normal, and collisions pass the first contact's normal.
 * Subclasses override the hooks and the empty lifecycle methods.
 */
using com.syvefen.core.log;
using UnityEngine



;

namespace com.syvefen.fra.gamePlay.objects
{
    public class Pad : MonoBehaviour
    {
        /// <summary>
        /// Cached zero vectors for subclasses to use.
        /// </summary>
        protected Vector3 VZERO = Vector3.zero;
        protected Vector2 VZERO2 = Vector2.zero;

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        protected virtual void OnTouch(GameObject go, Rigidbody2D body, Vector2 normal)
        {
        }

        protected virtual void OnTouching(GameObject go, Rigidbody2D body, Vector2 normal)
        {
        }

        protected virtual void OnLeave(GameObject go, Rigidbody2D body, Vector2 normal)
        {
        }

        public void OnTriggerEnter2D(Collider2D c)
        {
            OnTouch(c.gameObject, c.attachedRigidbody, Vector2.zero);
        }

        public void OnCollisionEnter2D(Collision2D c)
        {
            // Uses the first contact's normal; contacts are indexed without a length check.
            OnTouch(c.gameObject, c.rigidbody, c.contacts[0].normal);
        }

        public void OnTriggerStay2D(Collider2D c)
        {
            OnTouching(c.gameObject, c.attachedRigidbody, Vector2.zero);
        }

        public void OnCollisionStay2D(Collision2D c)
        {
            OnTouching(c.gameObject, c.rigidbody, c.contacts[0].normal);
        }

        public void OnTriggerExit2D(Collider2D c)
        {
            OnLeave(c.gameObject, c.attachedRigidbody, Vector2.zero);
        }

        public void OnCollisionExit2D(Collision2D c)
        {
            // An exit can report no contacts, so the normal falls back to zero.
            OnLeave(c.gameObject, c.rigidbody, c.contacts.Length > 0 ? c.contacts[0].normal : Vector2.zero);
        }
    }
}
