/*
 * Keeps references to a gib object's physics, rendering and animation components and shrinks the
 * object to zero scale on request. Despawn records the start time and scale, Update waits out the
 * delay and then lerps the scale toward zero, and Prepare cancels a pending shrink.
 */
using com.syvefen.fra.spine;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class GibGameObject: MonoBehaviour
    {
        public Rigidbody2D Rigidbody2D;
        public SpriteRenderer SpriteRenderer;
        public BoxCollider2D BoxCollider2D;
        public CircleCollider2D CircleCollider2D;
        public PolygonCollider2D PolygonCollider2D;
        public SpineSetupController SpineSetupController;
        public SpineDeathAnimationHandler SpineDeathAnimationHandler;
        public Animator Animator;
        public DeactivateAfterDelay DeactivateAfterDelay;

        private bool _despawn;
        private float _despawnDelay;
        private float _despawnDuration;
        private Vector3 _startScale;
        private float _spawnTime;

        /// <summary>
        /// Takes the current local scale, so calling this again mid-shrink restarts from the
        /// already reduced size.
        /// </summary>
        public void Despawn(float delay, float duration)
        {
            _despawn = true;
            _spawnTime = Time.time;
            _startScale = transform.localScale;
            _despawnDelay = delay;
            _despawnDuration = duration;
        }

        /// <summary>
        /// Only stops the shrink; the scale stays wherever it had reached.
        /// </summary>
        public void Prepare()
        {
            _despawn = false;
        }

        void Update()
        {
            if (_despawn && Time.time - _spawnTime > _despawnDelay)
            {
                // With a delay of 1 and a duration of 2, two seconds after Despawn this gives time
                // 1, which is half the starting scale.
                float time = Time.time - _spawnTime - _despawnDelay;
                transform.localScale = Vector3.Lerp(_startScale, Vector3.zero, (time) / _despawnDuration);
                // Lerp clamps its factor, so the scale stays at zero until this clears the flag.
                if (time > _despawnDuration)
                {
                    _despawn = false;
                }
            }
        }
    }
}
