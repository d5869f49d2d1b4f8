/*
 * Drives horizontal running: each physics step adds acceleration toward a speed cap and then pulls
 * any speed above the cap back down, while before the start or in the goal it brakes instead. The
 * cap is MaxSpeed times the powerup buffs, raised while falling, and ice pads scale both the cap
 * and the acceleration. Stop suspends acceleration for a set time, during which speed decays by
 * the snowstorm factor and may be held at zero. Onboarding bots that get ahead of the main player
 * are capped at fractions of the top speed.
 */
using UnityEngine;
using System;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.model;
using com.syvefen.fra.powerups;
using com.syvefen.core.log;


namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityRun : PlayerAbility
    {
        public float MaxSpeed = 9f;
        public Vector2 Acceleration = new Vector2(6.5f, 0);
        /// <summary>
        /// Weights applied to velocity before its size is compared with the cap; a zero component
        /// leaves that axis out, and if both are zero every speed counts as slow and gets the
        /// largest factor.
        /// </summary>
        public Vector2 MaxSpeedAccelerationWeight;
        public float MaxSpeedClampFactor = 0.97f;
        public float SnowstormSpeedClampFactor = 0.985f;
		public float DownwardMaxSpeedFactor = 1.5f;


        /// <summary>
        /// Seconds left in which acceleration is skipped; FixedUpdate counts it down.
        /// </summary>
        private float _suspendAcceleration;

        private bool _holdInPlace;

        private float _powerupMaxSpeedBoost = 1f;
        private float _powerupAccellerationBoost = 1f;

        private bool _useCustomBotLogic;

        /// <summary>
        /// Falling faster than 0.1 raises the cap: with the defaults that is 9 * 1.5 = 13.5, times
        /// the buff multiplier.
        /// </summary>
        public float MaxSpeedUsed
        {
            get
            {
                if (Owner)
                {
                    if (Owner.Velocity.y < -0.1f)
                    {
                        return MaxSpeed * DownwardMaxSpeedFactor * _powerupMaxSpeedBoost;
                    }
                }
                return MaxSpeed * _powerupMaxSpeedBoost;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }
        public override float GetGhostMaxSpeed()
        {
           // With the default MaxSpeed, this comes to 10.8, and buffs are not applied.
           return MaxSpeed*1.2f;
        }
        protected override void Start()
        {
            base.Start();
            if (!Owner.MainPlayer && Owner.IsBot)
            {
                // Bots use the custom speed cap only while onboarding has not yet reached
                // PowerupStep.
                if (Storage.Instance.OnboardingState != null && Storage.Instance.OnboardingState.GetCurrentOnboardingState() < OnboardingState.PowerupStep)
                {
                    _useCustomBotLogic = true;
                }
            }
        }

        /// <summary>
        /// Both multipliers go back to 1 so that ApplyBuffs can multiply in every active buff; two
        /// buffs of 1.2 and 1.5 give 1.8.
        /// </summary>
        protected override void ResetBuffs()
        {
            _powerupMaxSpeedBoost = 1f;
            _powerupAccellerationBoost = 1f;
        }

        protected override void ApplyBuffs()
        {
            PowerupModulePlayer[] buffs = GetBuffs();
            for (int i = 0; i < buffs.Length; i++)
            {
                _powerupMaxSpeedBoost *= buffs[i].MaxSpeedMultiplier;
                _powerupAccellerationBoost *= buffs[i].AccellerationMultiplier;
                
            }
        }

        protected override void Update()
        {
            base.Update();

            // In water, the spine speed, hold and drag updates are all skipped.
            if (Owner.LevelMechanicControl.CurrentEffectType != LevelAreaEffect.Water)
            {
                // The ratio uses the unbuffed MaxSpeed, so it can go above 1 while boosted or
                // falling.
                Owner.Spine.SetPlayerSpeed(Owner.Velocity.x / MaxSpeed, Owner.Velocity.y);
                UpdateHold();
                UpdateDrag();
            }
        }

        /// <summary>
        /// Drag at or below 0.0001 is snapped to zero.
        /// </summary>
        protected void UpdateDrag()
        {
            if (Owner.Drag > 0.0001f)
            {
                Owner.Drag *= Time.deltaTime;
            }
            else
            {
                Owner.Drag = 0f;
            }
        }

        protected override void FixedUpdate()
        {
            // Clamp's upper bound is the old value, so the timer only goes down and stops at 0.
            _suspendAcceleration = Mathf.Clamp(_suspendAcceleration - Time.deltaTime, 0f, _suspendAcceleration);
            // When acceleration is not allowed, as while swimming, the base FixedUpdate is skipped
            // as well.
            if (!CanAccelerate())
            {
                return;
            }
            UpdateAcceleration();
            base.FixedUpdate();
        }

        private bool ShouldStopPlayer()
        {
            return !Owner.Alive ||
                     (Owner.IsSlamming(false) && Owner.LevelMechanicControl.CurrentEffectType != LevelAreaEffect.VolcanoAirflow);

        }
        private void UpdateAcceleration()
        {
            // Before the start, or in the goal, the player brakes; only in the goal does the
            // per-player braking apply.
            if (!Owner.GameStarted || GameController.IsInGoal(Owner))
            {
                ApplyBrake(GameController.IsInGoal(Owner));
                return;
            }
            // Being unable to jump counts as being in the air, which cuts acceleration to 40%;
            // swimming never counts as in the air.
            bool inAir = !Owner.CanJump();
            if (Owner.IsSwimming)
            {
                inAir = false;
            }

            Vector2 acc = Acceleration;
            float maxspeed = MaxSpeedUsed;

            if (Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.Ice)
            {
                acc *= Owner.LevelMechanicControl.IcePad.AccelerationFactor;
                maxspeed *= Owner.LevelMechanicControl.IcePad.MaxSpeedFactor;
            }
            // During a suspension no acceleration is added, but the bot cap and the drag still
            // run.
            if (_suspendAcceleration <= 0f)
            {
                Owner.Velocity = ApplyAcceleration(Owner.Velocity, maxspeed, acc, _powerupAccellerationBoost
                                                         , Time.deltaTime, ShouldStopPlayer(), inAir, MaxSpeedAccelerationWeight);
            }

            if (_useCustomBotLogic)
            {
                OverrideBotSpeed(Owner.Velocity);
            }

            ApplyDrag(maxspeed);
        }

        /// <summary>
        /// Above the cap, speed shrinks by MaxSpeedClampFactor each step but never below the cap:
        /// with a cap of 9, a speed of 10 becomes 9.7, and 9.2 becomes 9 rather than 8.924. During
        /// a suspension, speed shrinks by SnowstormSpeedClampFactor every step whatever the cap.
        /// </summary>
        private void ApplyDrag(float maxSpeed)
        {
            float x = Owner.Velocity.x;
            if (x > maxSpeed && _suspendAcceleration <= 0f)
            {
                x = x * MaxSpeedClampFactor;
                if (x < maxSpeed)
                {
                    x = maxSpeed;
                }
                Owner.Velocity = new Vector2(x, Owner.Velocity.y);
            }
            else if (_suspendAcceleration > 0f)
            {
                x = x * SnowstormSpeedClampFactor;
                Owner.Velocity = new Vector2(x, Owner.Velocity.y);
            }
        }

        /// <summary>
        /// Stop zeroes only x, and speed already above the cap comes back unchanged.
        /// </summary>
        public static Vector2 ApplyAcceleration(Vector2 vel, float maxspeed, Vector2 accel, float boost, float delta, bool stop, bool inAir, Vector2 accelerationWeight)
        {
            float x = vel.x;
            float y = vel.y;
            if (stop)
            {
                vel.x = 0f;
                return vel;
            }
            if (x > maxspeed)
            {
                return vel;
            }

            float velocityFactor = 1f;
            Vector2 unboostVel = Vector2.Scale(vel, accelerationWeight);

            // Slower speeds get larger factors: under 10% of the cap, or moving left, gives 8;
            // under 20% gives 6; under 50% gives 3.1; over 90% gives 0.3; over 80% gives 0.5;
            // anything from 50% to 80% keeps 1. For example, with a cap of 9 and a weighted speed
            // of 3, the factor is 3.1, and an accel of 6.5 over 0.02 s adds 0.403.
            if (unboostVel.magnitude < 0.1f * maxspeed || x < 0.0f)
            {
                velocityFactor = 8f;
            }
            else if (unboostVel.magnitude < 0.2f * maxspeed)
            {
                velocityFactor = 6f;
            }
            else if (unboostVel.magnitude < 0.5f * maxspeed)
            {
                velocityFactor = 3.1f;
            }
            else if (unboostVel.magnitude > 0.9f * maxspeed)
            {
                velocityFactor = 0.3f;
            }
            else if (unboostVel.magnitude > 0.8f * maxspeed)
            {
                velocityFactor = 0.5f;
            }
            if (inAir)
            {
                velocityFactor *= 0.4f;
            }

            Vector2 result = (vel + (((accel * velocityFactor) * delta) * boost));

            if (Vector2.Scale(result, accelerationWeight).magnitude > maxspeed)
            {
                Vector2.ClampMagnitude(result, maxspeed);            
            }
            vel = result;
            return vel;
        }

        /// <summary>
        /// Caps bot speed by how far the bot leads the main player: more than 16 units ahead gives
        /// 50% of MaxSpeedUsed, more than 14 gives 80%, and any smaller lead gives 95%; level or
        /// behind, the speed is left alone. With a cap of 9 and a 15-unit lead, the limit is 7.2.
        /// </summary>
        private void OverrideBotSpeed(Vector2 vel)
        {
            if (GameController.MainPlayer != null)
            {
                if (Owner.transform.position.x > GameController.MainPlayer.transform.position.x + 16f)
                {
                    if (vel.x > MaxSpeedUsed * 0.5f)
                    {
                        vel.x = MaxSpeedUsed * 0.5f;
                    }
                }
                else if (Owner.transform.position.x > GameController.MainPlayer.transform.position.x + 14f)
                {
                    if (vel.x > MaxSpeedUsed * 0.8f)
                    {
                        vel.x = MaxSpeedUsed * 0.8f;
                    }
                }
                else
                {
                    if (Owner.transform.position.x > GameController.MainPlayer.transform.position.x)
                    {
                        if (vel.x > MaxSpeedUsed * 0.95f)
                        {
                            vel.x = MaxSpeedUsed * 0.95f;
                        }
                    }
                }

                Owner.Velocity = vel;
            }
        }

        /// <summary>
        /// A duration of 0 clears any suspension and just sets the hold flag; a positive duration
        /// also zeroes velocity unless dontstop is set.
        /// </summary>
        public override void Stop(float duration = 0f, bool hold = false, bool dontstop = false)
        {
            _suspendAcceleration = duration;
            if (!dontstop && _suspendAcceleration > 0f)
            {
                Owner.Velocity = new Vector2(0f, 0f);
            }
            _holdInPlace = hold;
        }

        protected void UpdateHold()
        {
            // Hold keeps velocity at zero every frame until the suspension runs out.
            if (_suspendAcceleration > 0f && _holdInPlace)
            {
                Owner.Velocity = new Vector2(0f, 0f);
            }
        }

        private void ApplyBrake(bool randomizeBrakingByConstants)
        {
            Vector2 vel = Owner.Velocity;
            if (Owner.GroundHit.collider && Owner.GroundHit.distance < 0.1f)
            {
                if (randomizeBrakingByConstants && GameController.GameMode != GameMode.Onboarding)
                {
                    float way2 = 3;
                    float rand = 0f;

                    // Each frame the speed is scaled by 0.95 minus 3 times a per-player value,
                    // clamped to 0..0.033, that comes from a sine of the player identities times
                    // deltaTime, so players brake at different but repeatable rates; the strongest
                    // scaling is 0.851.
                    rand = Mathf.Abs(Mathf.Sin(((Owner.PlayerIdentity + 1) * (GameController.MainPlayer.PlayerIdentity + GameController.Players.Count))));
                    rand *= Time.deltaTime;
                    vel.x = vel.x * (0.95f - Mathf.Clamp(rand, 0f, 0.033f) * way2);
                }
                else
                {
                    // Elsewhere on the ground, braking is random between 0.92 and 0.97 per frame;
                    // in the air it is between 0.99 and 0.999.
                    vel.x = vel.x * UnityEngine.Random.Range(0.92f, 0.97f);
                }
            }
            else
            {
                vel.x = vel.x * UnityEngine.Random.Range(0.99f, 0.999f);
            }

            // Snaps tiny or negative x to 0, so braking never moves the player backward.
            if (vel.x < 0.0001f)
            {
                vel.x = 0f;
            }
            Owner.Velocity = vel;
        }

        public override bool CanAccelerate()
        {
            // Swimming turns acceleration off, and with it the rest of FixedUpdate.
            if (Owner.IsSwimming)
            {
                return false;
            }
            return base.CanAccelerate();
        }

    }

}
