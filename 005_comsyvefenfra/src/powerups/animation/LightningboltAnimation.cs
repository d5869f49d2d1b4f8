/*
 * Pooled animation that appears at a target object plus an offset and plays a named Animator
 * state. It can follow the target each frame, optionally no lower than the screen's bottom edge,
 * and returns itself to its pool when its timer ends.
 */
using UnityEngine;

namespace com.syvefen.fra.powerups.animation
{
    public class LightningBoltAnimation : IPowerupAnimation
    {
        public Vector2 OffsetFromPlayerPosition;

        public float LifeTime;   // if > 0 --> activates Hide() after <LifeTime> seconds

        public bool Follow;
        Animator _animator;
        float _timer;
        GameObject _target;      //follow target during life span of animation
        public bool ClampScreenBottom;

        void Update()
        {
            // With LifeTime at zero or below, the timer never runs, so only an explicit Hide
            // returns the animation.
            if(_timer > 0)
            {
                if(Follow && _target != null)
                {
                    Vector3 newPos = _target.transform.position + (Vector3)OffsetFromPlayerPosition;
                    if(ClampScreenBottom)
                    {
                        // Screen pixel (0, 0) is the bottom-left corner, so its world y is the
                        // lowest visible height.
                        Vector3 screenBottom = Camera.main.ScreenToWorldPoint(Vector3.zero);
                        if(newPos.y < screenBottom.y) newPos.y = screenBottom.y;
                    }
                    _animator.transform.position = newPos;
                }
                _timer -= Time.deltaTime;
                if(_timer <= 0.0f)
                {
                    Hide();
                }
            }
        }

        public override void Init(PowerupAnimationPool powerupAnimationPool)
        {
            // base.Init calls Return, so the instance starts inactive under its pool before the
            // Animator is cached.
            base.Init(powerupAnimationPool);
            _animator = GetComponent<Animator>();
        }

        public override void Play(string animationName, GameObject go, Powerup powerup)
        {
            // Every Play restarts the timer, even when go is null and nothing is positioned or
            // played.
            _timer = LifeTime;
            if(go != null)
            {
                _target = go;
                _animator.transform.position = go.transform.position + (Vector3)OffsetFromPlayerPosition;
                _animator.Play(animationName);
            }
            
            base.Play(animationName, go, powerup);
        }

        public override void Hide()
        {
            _target = null;
            Return();
        }
    }
}
