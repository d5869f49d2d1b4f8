/*
 * Pushes bodies that stay inside its trigger along transform.up. The force is ForceAtBottom scaled
 * by a height curve and by the per-object multiplier from the body's LevelMechanicControlObject.
 * Enter and exit events go to that controller, which counts area membership and decides the active
 * effect. The controller's acted-upon flag limits each body to one push per effect type per
 * physics step. In the editor, Size is copied to the box collider and the particle areas are
 * rebuilt to match.
 */
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.gamePlay.objects
{
    public class LevelForceAreaEffect : MonoBehaviour
    {
        /// <summary>
        /// Peak force before scaling. OnTriggerStay2D multiplies it by a curve factor and the
        /// controller's EffectMultiplier.
        /// </summary>
        public float ForceAtBottom;

        [Header("Change as needed")]
        public Vector2 Size;
        public LevelAreaEffect EffectType;
        public ParticleArea[] ParticleAreas;
        public BoxCollider2D _hitBox;
        public AnimationCurve UpCurve;
        public AnimationCurve DownCurve;

        [Header("Should be common among all")]
        public float BaseEmissionWidth = 14;
        public int BaseEmissionRate = 10;
        public float BaseParticleSpeed = 5;

        void Awake()
        {
            // Uses child ParticleArea components only when none were assigned in the inspector.
            if (ParticleAreas.Length == 0)
            {
                ParticleAreas = GetComponentsInChildren<ParticleArea>();
            }
            if (_hitBox == null)
            {
                _hitBox = GetComponent<BoxCollider2D>();
            }

            // Water areas set a flag that tells the underwater renderer to reload the level area
            // effects.
            if (EffectType == LevelAreaEffect.Water)
            {
                UnderwaterRender.ShouldReloadLevelAreaEffects = true;
            }
        }

        /// <summary>
        /// Runs when inspector values change, so the collider and particles follow Size right away.
        /// </summary>
        void OnValidate()
        {
            OnDrawGizmos();
        }

        void OnDrawGizmos()
        {
            if (_hitBox)
            {
                _hitBox.size = Size;
                // Shifting the box up by half its height puts its bottom edge at the pivot, so the
                // area grows upward. For example, Size (4, 10) gives offset (0, 5).
                _hitBox.offset = new Vector2(0, _hitBox.size.y/2);
                if (ParticleAreas != null)
                {
                    for (int index = 0; index < ParticleAreas.Length; index++)
                    {
                        ParticleAreas[index].RefreshSystem(_hitBox.size.x, _hitBox.size.y, ForceAtBottom);
                    }
                }
            }
        }

        void OnTriggerEnter2D(Collider2D c)
        {
            LevelMechanicControlObject levelMechanicControlObject = c.gameObject.GetComponent<LevelMechanicControlObject>();
            if (levelMechanicControlObject)
            {
                levelMechanicControlObject.EnterAreaEffect(EffectType);
            }
        }

        void OnTriggerExit2D(Collider2D c)
        {
            LevelMechanicControlObject levelMechanicControlObject = c.gameObject.GetComponent<LevelMechanicControlObject>();
            if (levelMechanicControlObject)
            {
                levelMechanicControlObject.ExitAreaEffect(EffectType);
            }
        }


        void OnTriggerStay2D(Collider2D c)
        {
            Rigidbody2D target = c.attachedRigidbody;
            var levelMechanicControlObject = c.gameObject.GetComponent<LevelMechanicControlObject>();
            // The stay event is ignored unless the body has both a rigidbody and a mechanic
            // controller.
            if (!target || !levelMechanicControlObject)
            {
                return;
            }
            if (!levelMechanicControlObject.IsAreaEnabled(EffectType))
            {
                return;
            }
            // The controller clears these flags in FixedUpdate before physics runs, so an object
            // overlapping two areas of the same type is pushed only once per step.
            if (levelMechanicControlObject.GetActedUpon(EffectType))
            {
                return;
            }

            levelMechanicControlObject.SetActedUpon(EffectType);

            var player = c.gameObject.GetComponent<Player>();
            Vector2 velocity = target.velocity;
            // Height above the area's origin, divided by 15 and clamped to 0..1. For example, 6
            // units up gives 0.4, 20 up gives 1, and anything below the origin gives 0.
            float height = target.transform.position.y - transform.position.y;
            float value = Mathf.Clamp01(height/15);
            float factor;
            // Rising or still bodies use UpCurve and falling bodies use DownCurve, so lift can
            // differ by direction.
            if (velocity.y >= 0)
            {
                factor = UpCurve.Evaluate(value);
            }
            else
            {
                factor = DownCurve.Evaluate(value);
            }

            var mechanicMultiplier = levelMechanicControlObject.GetLevelMechanicMultiplier(EffectType);

            var forceToApply = ForceAtBottom * factor * mechanicMultiplier;

            // Players get the force through their Force property; other bodies get it added for
            // this step. For example, ForceAtBottom 100, factor 0.5 and multiplier 2 give 100
            // along transform.up.
            if (player)
            {
                player.Force = transform.up * forceToApply;
            }
            else
            {
                target.AddForce(transform.up * forceToApply, ForceMode2D.Force);
            }
        }
    }
}
