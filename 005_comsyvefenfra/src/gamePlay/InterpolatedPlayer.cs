/*
 * Applies received position and velocity to a physics-driven player copy, optionally pushing it
 * forward along that velocity to cover elapsed time.
 */
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
    public class InterpolatedPlayer : MonoBehaviour
    {
        private Rigidbody2D _rigidBody;
        public Player Player { get; set; }
        public Player GhostPlayer { get; set; }

        void Awake()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            // The ghost is the Player on this same object.
            GhostPlayer = GetComponent<Player>();
        }

        public Vector2 GetVelocity()
        {
            return _rigidBody.velocity;
        }

        public void UpdateGhostPosition(float x, float y, float vx, float vy, float secondsToExtrapolate)
        {
            // Only x and y are replaced; z is kept.
            Vector3 position = transform.position;
            position.x = x;
            position.y = y;
            transform.position = position;

            Vector2 velocity = _rigidBody.velocity;
            velocity.x = vx;
            velocity.y = vy;
            _rigidBody.velocity = velocity;

            if (secondsToExtrapolate > 0)
            {
                ExtrapolatePosition(x, y, vx, vy, secondsToExtrapolate);
            }
        }

        public void ExtrapolatePosition(float x, float y, float vx, float vy, float secondsToExtrapolate)
        {
            Vector3 position = transform.position;
            // Linear step from the current transform: x = 10, vx = 4 and 0.25 s give x = 11.
            position.x += vx * secondsToExtrapolate;
            position.y += vy * secondsToExtrapolate;
            transform.position = position;
        }
    }
}
