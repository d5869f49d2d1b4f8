// Stand-in for the Unity engine (headless): 2D physics. Bodies and colliders hold their state and forces change a
// body's velocity, but no simulation steps them; a raycast hits nothing (there is no physics scene to query).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// The first collider along the ray: none here, so a hit that converts to false.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return default(RaycastHit2D); }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public class PhysicsMaterial2D : Object { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        /// <summary>
        /// Read-only and read from the transform; Unity's Rigidbody2D.position can also be set and
        /// holds the body's own position.
        /// </summary>
        public Vector2 position => transform.position;

        // A force acts for one physics step; an impulse changes the velocity at once. Kinematic bodies ignore both.
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic || mass <= 0f) return;
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }

        /// Turns the body (degrees per second); the rotational inertia is taken as the mass.
        public void AddTorque(float torque)
        {
            if (isKinematic || mass <= 0f) return;
            angularVelocity += torque / mass * Mathf.Rad2Deg * Time.fixedDeltaTime;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
            Vector2 arm = position - this.position;
            AddTorque(arm.x * force.y - arm.y * force.x);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// The world-space box around the shape's local extent.
        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector2 lo, out Vector2 hi);
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = transform.TransformPoint(offset + new Vector2((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The shape's box in its own space, before the offset.
        internal virtual void LocalBox(out Vector2 min, out Vector2 max) { min = max = Vector2.zero; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override void LocalBox(out Vector2 min, out Vector2 max) { max = size * 0.5f; min = -max; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The box of the circle's bounding square, which bounds then turns with the transform, so
        /// at 45 degrees the world box grows by about 1.41 times; in Unity a circle's box keeps its
        /// size when the collider is rotated.
        /// </summary>
        internal override void LocalBox(out Vector2 min, out Vector2 max) { max = new Vector2(radius, radius); min = -max; }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> m_Paths = new List<Vector2[]> { new Vector2[0] };

        public void SetPath(int index, Vector2[] points)
        {
            while (m_Paths.Count <= index) m_Paths.Add(new Vector2[0]);
            m_Paths[index] = (Vector2[])points.Clone();
        }

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue); max = -min;
            foreach (Vector2[] path in m_Paths)
                foreach (Vector2 p in path) { min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y)); max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y)); }
            if (min.x > max.x) min = max = Vector2.zero;
        }
    }
}
