/*
 * Drops a chest onto the podium, then wiggles it until it is opened. It also runs in edit mode.
 * Activate works out a drop height from upward raycasts at the collider's corners and starts a
 * delay. When the delay ends, Drop moves the chest to that height. The first collision plays a
 * particle effect. A random wiggle timer, started in Awake, keeps pushing one corner upward until
 * Open stops it. Gizmos show the rays and the drop height.
 */
using System;
using UnityEngine;

namespace com.syvefen.fra.gamePlay.objects
{
    [ExecuteInEditMode]
    public class PostGameChest : MonoBehaviour
    {
        public BoxCollider2D BoxCollider;

        public float DropHeight = 10;
        public float DropDelay = 1;
        public float WiggleDelay = 1;
        public float WiggleForce = 50;

        private float _dropDelayTimer;
        private float _wiggleTimer;

        /// <summary>
        /// The world y that Drop moves the chest to. Awake sets it to the current y before the
        /// raycasts may replace it.
        /// </summary>
        private float _safeDropHeight = 0;

        /// <summary>
        /// Cleared on the first collision, so the effect plays only once.
        /// </summary>
        private bool _dropCollisionEffect = true;
        
        Rigidbody2D _body;

        public ParticleSystem CollisionEffect;
        private ParticleSystem _collisionEffect;

        void Awake()
        {
            _wiggleTimer = WiggleDelay;
            _body = GetComponent<Rigidbody2D>();
            _safeDropHeight = transform.position.y;
            FindSafeDropHeight();
        }

        void PlayEffect(bool b, Vector3 pos)
        {
            if (CollisionEffect)
            {
                // The effect is instantiated on first use and reused afterward.
                if (_collisionEffect == null)
                {
                    _collisionEffect = Instantiate(CollisionEffect);
                }

                if (_collisionEffect)
                {
                    _collisionEffect.transform.position = pos;
                    _collisionEffect.Play();
                }
            }
        }

        // Use this for initialization
        void Start()
        {
          
        }

        void FindSafeDropHeight()
        {
            if (BoxCollider)
            {
                var min = BoxCollider.bounds.min;
                var max = BoxCollider.bounds.max;
                
                // Casts up from the collider's bottom-left and top-right corners for DropHeight
                // units against ground layers.
                RaycastHit2D ray = Physics2D.Raycast(min, Vector2.up, DropHeight, Player.GROUND_MASK);
                RaycastHit2D ray2 = Physics2D.Raycast(max, Vector2.up, DropHeight, Player.GROUND_MASK);

                // Worked examples with y 0, DropHeight 10 and height 2: no hits give 8, hits at 6
                // and 7 give 4, and one hit at 6 gives 4.
                float height = BoxCollider.bounds.max.y - BoxCollider.bounds.min.y;

                if (ray.collider == null && ray2.collider == null)
                {
                    // no platform, safe to drop
                    _safeDropHeight = transform.position.y + DropHeight - height;
                }
                else if (ray.collider != null && ray2.collider != null)
                {
                    // both edges have a platform on top, safe to drop on the lower one
                    _safeDropHeight = Mathf.Min(ray.point.y, ray2.point.y) - height;
                }
                else
                {
                    // only one edge has a platform on top, safe to drop there
                    _safeDropHeight = ray.collider ? ray.point.y - height : ray2.point.y - height;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            UpdateDrop();
            UpdateWiggle();
        }

        void UpdateWiggle()
        {
            if (_wiggleTimer > 0)
            {
                _wiggleTimer -= Time.deltaTime;
                if (_wiggleTimer <= 0)
                {
                    // The next wiggle comes after a random delay between 0.01 s and WiggleDelay,
                    // so wiggling repeats until Open sets the timer to zero.
                    _wiggleTimer = UnityEngine.Random.Range(0.01f, WiggleDelay);
                    Wiggle();
                }
            }
        }

        void Wiggle()
        {

            if (_body)
            {
                // Skips the wiggle while the chest falls faster than 1 unit per second.
                if (_body.velocity.y < -1)
                {
                    return;
                }
            }
            var min = BoxCollider.bounds.min;
            var max = BoxCollider.bounds.max;
            // The int overload of Random.Range excludes its maximum, so id is 0 or 1, which picks
            // the min or max corner.
            int id = UnityEngine.Random.Range(0, 2);
            switch (id)
            {
                case 0:
                    _body.AddForceAtPosition(Vector2.up*WiggleForce, min);
                    break;
                case 1:
                    _body.AddForceAtPosition(Vector2.up*WiggleForce, max);
                    break;
            }
        }

        void UpdateDrop()
        {
            if (_dropDelayTimer > 0)
            {
                _dropDelayTimer -= Time.deltaTime;
                if (_dropDelayTimer <= 0)
                {
                    Drop();
                }
            }
        }

        public void Open()
        {
            // Zero stops wiggling, because UpdateWiggle counts down only positive timers.
            _wiggleTimer = 0;
        }

        public void Activate()
        {
            FindSafeDropHeight();
            _dropDelayTimer = DropDelay;
            // A zero or negative delay becomes 0.01 s, because UpdateDrop ignores timers that
            // aren't positive.
            if (DropDelay <= 0)
            {
                _dropDelayTimer = 0.01f;
            }
        }

        void Drop()
        {
            Vector3 d = transform.position;
            // Moves only vertically; x and z stay the same.
            d.y = _safeDropHeight;
            transform.position = d;
        }

        public void OnCollisionEnter2D(Collision2D c)
        {
            if (_dropCollisionEffect)
            {
                _dropCollisionEffect = false;
                PlayEffect(true, this.transform.position);
            }
        }

        void OnDrawGizmos()
        {
            if (BoxCollider)
            {
                // Recomputed while drawing, so the red line follows edits in the scene view.
                FindSafeDropHeight();
                Vector3 min = BoxCollider.bounds.min;
                Vector3 max = BoxCollider.bounds.max;
                // The blue lines start from the collider's top edge, and the red line marks the
                // safe drop height.
                min.y = max.y;
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(min, min + Vector3.up * DropHeight);
                Gizmos.DrawLine(max, max + Vector3.up * DropHeight);

                Gizmos.color = Color.red;
                max.y = min.y = _safeDropHeight;
                Gizmos.DrawLine(min, max);
            }
        }
    }
}
