/*
 * Beam visual that, while active, stretches a beam object across the full width of the main
 * camera. Its height and alpha follow curves over the seconds since activation. Start caches the
 * sprite renderer and original scale, and UpdateModule advances the timer. When BeamScreenWidth is
 * set, LateUpdate also recentres the beam on the camera every frame. With a sprite renderer, the
 * computed vector is treated as a world size; without one, it becomes the local scale.
 */
using com.syvefen.fra.gamePlay;
using UnityEngine;

namespace com.syvefen.fra.powerups
{
    public class PowerupModuleBeam : PowerupModule
    {
        private float _timer;
        private SpriteRenderer _beamSR;
        public GameObject Beam;
        public bool BeamScreenWidth = false;
        Vector3 _originalScale;

        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
        public AnimationCurve AlphaCurve = AnimationCurve.Linear(0, 1, 1, 1);

        protected override void Start()
        {
            if (Beam)
                _beamSR = Beam.GetComponent<SpriteRenderer>();

            _originalScale = Beam.transform.localScale;

            base.Start();
        }

        protected override void UpdateModule()
        {
            base.UpdateModule();
            // Advances only while ACTIVE, since the base class calls UpdateModule only in that
            // state. Both curves are sampled in seconds.
            _timer += Time.deltaTime;

            UpdateScale();
            UpdateAlpha();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            UpdateMove();
        }

        private void UpdateMove()
        {
            if (BeamScreenWidth)
            {
                Vector3 pos = Beam.transform.position;
                pos.x = Camera.main.transform.position.x;
                Beam.transform.position = pos;
            }
        }

        private void UpdateAlpha()
        {
            if (_beamSR)
            {
                Color newColor = _beamSR.color;
                newColor.a = AlphaCurve.Evaluate(_timer);
                _beamSR.color = newColor;
            }
        }

        private void UpdateScale()
        {
            float scaleX = ScaleCurve.Evaluate(_timer);

            if(Beam)
            {
                Vector3 currentScale = Beam.transform.localScale;
                currentScale = _originalScale * scaleX;

                // Full camera width: orthographicSize 5 on a 1920x1080 screen gives a half-width
                // of 5 * 1920 / 1080 ≈ 8.89, so x ≈ 17.78 world units. y stays at the original
                // scale times the curve.
                currentScale.x = Extents(Camera.main).x * 2f;

                if(_beamSR)
                {
                    SetSpriteWorldSize(_beamSR, currentScale);
                }
                else
                {
                    Beam.transform.localScale = currentScale;
                }
            }
        }

        public static Vector2 Extents(Camera camera)
        {
            if (camera.orthographic)
            {
                return new Vector2(camera.orthographicSize * Screen.width / Screen.height, camera.orthographicSize);
            }
            // A perspective camera yields a zero vector, which gives the beam zero width.
            Debug.LogError("Camera is not orthographic!", camera);
            return new Vector2();
        }

        public static void SetSpriteWorldSize(SpriteRenderer sr, Vector2 worldSize)
        {
            //get the bounds of the sprite
            Bounds bounds = sr.sprite.bounds;

            //get the size of the sprite
            Vector2 spriteSize = bounds.size;

            
            //get current local scale of our sprite
            Vector3 scale = sr.gameObject.transform.localScale;

            //update the scale of our sprite along the required axes
            scale.x = worldSize.x / spriteSize.x;
            // Local scale is the wanted world size divided by the sprite size on each axis. For
            // example, 17.78 wide over a 2-unit sprite gives scale.x ≈ 8.89; z keeps its old
            // value.
            scale.y = worldSize.y / spriteSize.y;

            sr.gameObject.transform.localScale = scale;
        }
    }
}
