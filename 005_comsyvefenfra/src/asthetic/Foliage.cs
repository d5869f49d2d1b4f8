/*
 * Sways a sprite around the pose it had at Awake, using sine and cosine waves of a per-object
 * phase so that neighbouring plants move out of step. Start copies the amplitudes from the shared
 * Wind settings. Update advances the phase each frame and writes scale, position and rotation only
 * while the sprite is visible. A trigger contact with a Player briefly boosts the amplitude and
 * shifts the phase. Each instance is in a static list from Awake until OnDestroy.
 */
using System.Collections.Generic;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.scenes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace com.syvefen.fra.asthetic
{
    public class Foliage : MonoBehaviour
    {
        /// <summary>
        /// Base position, scale and z angle are captured in Awake. Every sway frame writes base
        /// plus offset, so the offsets never add up over time.
        /// </summary>
        private Vector3 _pos = Vector3.zero;
        private Vector3 _scale = Vector3.zero;

        public float Scaling = 0.01f;
        public float Position = 0.01f;
        public float Rotation = 1.0f;
        public float RustleEffectScale = 3f;
        /// <summary>
        /// Amplitude multiplier. It is 1 at rest, jumps to RustleEffectScale on contact, and then
        /// eases back toward 1 by one unit per second; with the default of 3 it is back at rest
        /// after two seconds.
        /// </summary>
        private float _effectScale = 1f;
        
        private float _rot;
        /// <summary>
        /// Phase offset added to time. It defaults to the world x position, so plants at different
        /// x sway at different points of the wave.
        /// </summary>
        private float _mySeed;
        private float _time;
        private SpriteRenderer _sr;
        private bool _inParallaxGroup;

        public static List<Foliage> FoliageList = new List<Foliage>();
        public bool TriggeredByPlayers = false;
        public bool TriggeredByPowerups = false;
        public bool TriggeredByExplosions = false;
        private BoxCollider2D _collider;
        public bool IgnoreWind = false;
        public bool RandomSeed = false;

        private void Awake()
        {
            FoliageList.Add(this);
            _pos = transform.position;
            _scale = transform.localScale;
            _rot = transform.rotation.eulerAngles.z;
            _sr = GetComponent<SpriteRenderer>();
            _mySeed = transform.position.x;
            if (RandomSeed)
            {
                _mySeed = Random.Range(0f, 2 * Mathf.PI);
            }

            // Whether a Parallax parent exists decides which wind amplitudes are used, and it
            // turns off position sway for this object.
            _inParallaxGroup = GetComponentInParent<Parallax>();
            if (TriggeredByPlayers || TriggeredByPowerups)
            {
                _collider = gameObject.AddComponent<BoxCollider2D>();
                _collider.isTrigger = true;
                // Halves the collider's starting size, so only overlap near the middle of the
                // plant causes a rustle.
                _collider.size *= 0.5f;
            }

            if (TriggeredByExplosions)
            {
            }
        }


        private void LoadWindData()
        {
            // With IgnoreWind set, the inspector values for Scaling, Position and Rotation stay in
            // effect.
            if (IgnoreWind) return;

            if (_inParallaxGroup)
            {
                Scaling = Wind.Instance.ParallaxScaling;
                Rotation = Wind.Instance.ParallaxRotation;
            }
            else
            {
                Scaling = Wind.Instance.Scaling;
                // Outside parallax groups the position amplitude is zeroed, so UpdatePosition
                // writes the Awake position back on every visible frame.
                Position = 0f;
                Rotation = Wind.Instance.Rotation;
            }
        }

        private void Start()
        {
            LoadWindData();
        }


        private void OnDestroy()
        {
            FoliageList.Remove(this);
        }

        private bool IsVisibleInFrustrum()
        {
            return _sr && _sr.isVisible;
        }

        private void Update()
        {
            // Speed scales the phase rate, and reading Wind.Instance here creates a Wind object if
            // none exists yet. Time keeps advancing for hidden plants, so they resume at the right
            // point of the wave when they come back into view.
            _time = (Time.time + _mySeed) * Wind.Instance.Speed;
            if (IsVisibleInFrustrum())
            {
                UpdateScale();
                UpdatePosition();
                UpdateRotation();
            }

            // Runs whether the sprite is visible or not, so a rustle still decays while off
            // screen.
            UpdateEffectScale();
        }

        private void UpdateEffectScale()
        {
            if (_effectScale > 1f)
            {
                _effectScale -= Time.deltaTime;
                if (_effectScale < 1f) _effectScale = 1f;
            }

            if (_effectScale < 1f)
            {
                _effectScale += Time.deltaTime;
                if (_effectScale > 1f) _effectScale = 1f;
            }
        }

        private void UpdateScale()
        {
            // Seeds below 0.5 scale x and y with the same sine, so the plant grows and shrinks
            // evenly. Larger seeds drive y with a cosine offset by the seed, so width and height
            // pulse out of step.
            if (_mySeed < 0.5f)
            {
                Vector3 myScale = transform.localScale;
                myScale.x = _scale.x + Scaling * Mathf.Sin(_time) * _effectScale;
                myScale.y = _scale.y + Scaling * Mathf.Sin(_time) * _effectScale;
                transform.localScale = myScale;
            }
            else
            {
                Vector3 myScale = transform.localScale;
                myScale.x = _scale.x + Scaling * Mathf.Sin(_time) * _effectScale;
                myScale.y = _scale.y + Scaling * Mathf.Cos(_time + _mySeed) * _effectScale;
                transform.localScale = myScale;
            }
        }

        private void UpdatePosition()
        {
            if (!_inParallaxGroup)
            {
                Vector3 myPos = transform.position;
                myPos.x = _pos.x + Position * Mathf.Sin(_time) * _effectScale;
                myPos.y = _pos.y + Position * Mathf.Cos(_time + _mySeed) * _effectScale;
                transform.position = myPos;
            }
        }

        private void UpdateRotation()
        {
            Vector3 euler = transform.eulerAngles;
            euler.z = _rot + Rotation * Mathf.Sin(_time) * _effectScale;
            transform.eulerAngles = euler;
        }

        /// <summary>
        /// Shifting the seed jumps the phase used in Update, so contact causes a sudden twitch on
        /// top of the larger amplitude. For example, a player velocity of (2, -0.5) adds 1.5 to the
        /// seed.
        /// </summary>
        private void Rustle(float f)
        {
            _effectScale = RustleEffectScale;
            _mySeed += f;
        }

        /// <summary>
        /// Runs every physics step while a collider overlaps. A standing player therefore keeps the
        /// amplitude pinned at RustleEffectScale and keeps moving the phase. Hidden plants and
        /// colliders without a Player are ignored.
        /// </summary>
        public void OnTriggerStay2D(Collider2D collider)
        {
            if (_sr && _sr.isVisible)
            {
                Player p = collider.gameObject.GetComponent<Player>();
                if (p)
                {
                    Rustle(p.Velocity.x + p.Velocity.y);
                }
            }
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            
        }

        private void OnDrawGizmos()
        {
        }
    }
}
