/*
 * Runs a roulette counter for a player ability and mirrors it onto the owning player. A value of
 * -1 means inactive and shows no powerup indicator, while any value of zero or more shows the
 * bullseye indicator. Awake starts it inactive. A roulette request starts it and sets its step
 * interval, and a reset request stops it. Update counts the timer down each frame and raises the
 * value by one each time the interval elapses.
 */
using Assets.Scripts.com.syvefen.fra.gamePlay.abilities;
using com.syvefen.fra.gamePlay;
using UnityEngine;

namespace Assets.Scripts.com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityRoulette : global::com.syvefen.fra.gamePlay.abilities.PlayerAbility
    {
        private float _rouletteTimer;

        public PlayerAbilityRoulette()
        {
        }

        public int Roulette { get; set; }

        private float RouletteTime { get; set; }

        protected override void Awake()
        {
            ApplyRoulete(-1);
            base.Awake();
        }
        
        private void ApplyRoulete(int i)
        {
            Roulette = i;
            // With no owner, only the local value changes.
            if (Owner)
            {
                Owner.Roulette = Roulette;

                if (Roulette >= 0)
                {
                    Owner.PowerupIndicator = PowerupIndicator.Bullseye;
                }
                else
                {
                    Owner.PowerupIndicator = PowerupIndicator.None;
                }
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        public override int Request(Player.EAbilityRequest abilityRequest, float f = 0)
        {
            if (abilityRequest == Player.EAbilityRequest.REQUEST_ROULETTE)
            {
                RouletteTime = f;
                // The count starts one above the owner's identity, so identity 2 gives 3. The
                // argument f becomes the interval between steps.
                ApplyRoulete(Owner.PlayerIdentity + 1);
            }

            if (abilityRequest == Player.EAbilityRequest.REQUEST_ROULETTE_RESET)
            {
                ApplyRoulete(-1);
            }

            // The base handling still runs for every request, including the two handled above.
            return base.Request(abilityRequest, f);
        }

        protected override void Update()
        {
            UpdateRoulette();
            base.Update();
        }

        private void UpdateRoulette()
        {
            if (Roulette >= 0)
            {
                _rouletteTimer -= Time.deltaTime;
                if (_rouletteTimer < 0)
                {
                    _rouletteTimer = RouletteTime;
                    // Each elapsed interval raises the value by one with no upper bound. Only a
                    // reset request stops it.
                    ApplyRoulete(++Roulette);
                }
            }
            else
            {
                // While inactive, the timer is kept loaded, so the first step after activation
                // waits a full interval.
                _rouletteTimer = RouletteTime;
            }
        }
    }
}
