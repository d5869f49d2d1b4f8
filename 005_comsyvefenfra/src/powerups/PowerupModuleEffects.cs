/*
 * Shows a particle effect and a visual while the module is active and hides both when it finishes.
 * OnActivate enables them before the base class extends the Powerup and fires effects. OnDone
 * hides them before the base class notifies the Powerup. While active, the effect's x scale
 * follows EffectScaleX, sampled at the fraction of Duration that has elapsed. The visual can also
 * follow the owner's life: hidden when the owner dies, and shown at activation only if the owner
 * is alive.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;

namespace com.syvefen.fra.powerups
{ 
    public class PowerupModuleEffects : PowerupModule
    {
        public ParticleSystem Effect;
        private Vector3 _effectScale;
        public GameObject Visual;
        public bool VisualOffWithOwner = false;

        public AnimationCurve EffectScaleX = AnimationCurve.Linear(0, 1, 1, 1);

        protected override void Start()
        {
            base.Start();
            if (Effect)
            {
                // Baseline captured once, so each frame rebuilds the scale from it rather than
                // compounding.
                _effectScale = Effect.transform.localScale;
            }
        }

        protected override void UpdateModule()
        {
            UpdateScale();
            base.UpdateModule();
        }

        private void UpdateScale()
        {
            // Progress from 0 to 1: one second into a 4-second Duration gives 0.25.
            float scale = Lifetime/Duration;
            if(Effect)
            {
                float effectScaleFactorX = EffectScaleX.Evaluate(scale);
                Vector3 effectScale = _effectScale;
                effectScale.x = effectScale.x * effectScaleFactorX * _effectScale.x;

                Effect.transform.localScale = effectScale;
            }
        }

        public override void OnLocalKill(Player killer, Player victim)
        {
            base.OnLocalKill(killer, victim);
        }

        public override void OnRemoteKill(Player killer, Player victim)
        {
            base.OnRemoteKill(killer, victim);
        }

        public override void OwnerKilled()
        {
            if(VisualOffWithOwner)
            {
                Visual.SetActive(false);
            }

            base.OwnerKilled();
        }

        protected override void OnActivate()
        {
            if (Effect)
            {
                Effect.gameObject.SetActive(true);
            }
            if(Visual)
            {
                if(VisualOffWithOwner)
                {
                    Visual.SetActive(Owner.Alive);
                }
                else
                {
                    Visual.SetActive(true);
                }
            }

            base.OnActivate();
        }

        public override void OnDone()
        {
            if (Effect)
            {
                Effect.gameObject.SetActive(false);
            }
            if (Visual)
            {
                Visual.SetActive(false);
            }
            base.OnDone();
        }
    }
}
