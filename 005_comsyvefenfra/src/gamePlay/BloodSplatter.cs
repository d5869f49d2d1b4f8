/*
 * Restarts the screen blood animation on demand and counts down a short timer behind a flag after
 * each splatter.
 */
namespace com.syvefen.fra.gamePlay
{
    using UnityEngine;

    public class BloodSplatter : MonoBehaviour
    {
        private const float _timeToTriggerButtons = 0.25f;

        private Animator _splatterAnimator;
        public Animator JumpButtonEffect;
        public Animator SlamButtonEffect;
        public Animator PowerUpButtonEffect;

        private bool _triggerButtons = false;
        private float _secondsLeftButtonsEffects = 0f;


        internal void Awake()
        {
            this._splatterAnimator = this.GetComponent<Animator>();
        }

        internal void Update()
        {
            if (_triggerButtons)
            {
                _secondsLeftButtonsEffects -= Time.deltaTime;
                if (_secondsLeftButtonsEffects <= 0f)
                {
                    _triggerButtons = false;
                }
            }
        }

        private void PlayAnimator(Animator animator, string animationName)
        {
            // Layer -1 with normalized time 0 restarts the named state from its beginning, even if
            // it is already playing.
            animator.Play(animationName, -1, 0);
        }

        public void PlaySplatterEffect()
        {
            _triggerButtons = true;
            // Each new splatter resets the countdown to the full 0.25 seconds, and Update clears
            // the flag when it runs out.
            _secondsLeftButtonsEffects = _timeToTriggerButtons;
            PlayAnimator(_splatterAnimator, "BloodScreen");
        }

        private void PlayButtonEffects()
        {
            PlayAnimator(JumpButtonEffect, "BloodUpButton");
            PlayAnimator(SlamButtonEffect, "BloodDownButton");
            PlayAnimator(PowerUpButtonEffect, "BloodPowerupButton");
        }

    }
}
