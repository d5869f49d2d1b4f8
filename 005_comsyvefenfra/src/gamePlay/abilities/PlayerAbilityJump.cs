/*
 * Implements jumping for the owner: Up and JumpRemote lead to Jump, and CanJump decides using
 * time-since counters for ground contact, wall contact and the last jump. Update advances those
 * counters, refreshes them from the owner's ground raycast and a periodic rightward wall ray, and
 * starts the fall animation once the owner has been off the ground too long. Ground and wall
 * collisions report to Owner.OnGround, and OnGround resets the ground counter, refills floating
 * jumps and plays the land effect. Buffs scale jump force and limit jumps while floating.
 */
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.powerups;
using com.syvefen.fra.spine;
using UnityEngine;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityJump : PlayerAbility
    {
        /// <summary>
        /// Seconds since the owner was last grounded, touched a wall and jumped; Update adds
        /// deltaTime to each and events reset them to zero.
        /// </summary>
        private float _lastGroundTime;
        private float _lastWallTime;
        private float _lastJumpTime;

        private int _floatingJumps;
        private int _floatingJumpsCount;
        private float _floatingDistance;
        private bool _wasFloating;

        public GameObject JumpEffectPrefab;
        private ParticleSystem _jumpEffect;

        public GameObject LandEffectPrefab;
        private ParticleSystem _landEffect;

        private float _wallCheckTraceTimer;

        private float _jumpTimeBuffer = 0.2f;
        private float _jumpCooldown = 0.1f;

        /// <summary>
        /// One extra jump after leaving the ground, restored whenever CanJump sees ground or wall
        /// contact.
        /// </summary>
        private int _extraJump = 1;

        private bool _haveLandedAgain = true;

        public float JumpForce = 330f;
        public float JumpPenalty = 0.5f;
        public float JumpTraceDistance = 0.3f;

        private float _powerupJumpBoost = 1.0f;

        public float JumpEffectNormal = 0.71f;
        public float LandEffectNormal = 0.71f;

        private Vector3 _lastNormal = Vector3.zero;

        public float WallCheckTraceTime = 0.2f;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            // Makes the shared ground raycast reach at least JumpTraceDistance, which
            // UpdateGroundCheck compares against.
            PlayerAbilityGround.Register(JumpTraceDistance);
            base.Start();
        }

        private void UpdateFall()
        {
            // The owner left the ground more than the 0.2 second buffer ago.
            if (_lastGroundTime > _jumpTimeBuffer)
            {
                if (Owner.Alive && Owner.GameStarted && !Owner.IsSwimming)
                {
                    Owner.Spine.PlayFall(false, Owner);
                }
            }
        }

        protected override void Update()
        {
            _lastJumpTime += Time.deltaTime;
            _lastGroundTime += Time.deltaTime;
            _lastWallTime += Time.deltaTime;


            UpdateGroundCheck();
            UpdateWallCheck();

            UpdateFall();

            base.Update();
        }

        protected override void ResetBuffs()
        {
            _powerupJumpBoost = 1.0f;
            _floatingJumps = 0;
            _floatingJumpsCount = _floatingJumps;
            _floatingDistance = 0;

            base.ResetBuffs();
        }

        protected override void ApplyBuffs()
        {
            PowerupModulePlayer[] buffs = GetBuffs();
            for (int i = 0; i < buffs.Length; i++)
            {
                // Jump boosts multiply: buffs of 1.5 and 0.5 give 0.75, and a zero multiplier
                // makes CanJump refuse every jump.
                _powerupJumpBoost *= buffs[i].JumpForceMultiplier;
                _floatingJumps += buffs[i].FloatJumps;
                _floatingDistance += buffs[i].FloatDistance;
            }

            _floatingJumpsCount = _floatingJumps;

            base.ApplyBuffs();
        }

        private bool CanFloatingJump()
        {
            // Entering the floating state refills the floating jump count.
            if (Owner.IsFloating && !_wasFloating)
            {
                _floatingJumpsCount = _floatingJumps;
            }
            _wasFloating = Owner.IsFloating;

            // With no floating jumps granted there is no limit; otherwise each call uses one and
            // fails once none are left.
            if (_floatingJumps > 0)
            {
                if (_floatingJumpsCount > 0)
                {
                    _floatingJumpsCount--;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool DoesJumpHelp(bool remote)
        {
            if(remote)
            {
                return true;
            }

            // A local jump is dropped while the owner is rising at 8 or more and moving at 5 or
            // less horizontally: velocity (3, 9) is refused, (6, 9) is allowed.
            if (Owner.Velocity.y < 8 || Owner.Velocity.x > 5)
            {
                return true;
            }

            return false;
        }

        private void Jump(bool remote, bool slipping = false)
        {
            if (!DoesJumpHelp(remote))
            {
                return;
            }

            // Remote jumps are ignored once the owner is in the goal; local jumps are sent to the
            // network before being applied.
            if (remote && GameController.IsInGoal(Owner))
            {
                return;
            }

            if (!remote)
            {
                Owner.SendJumpMessage();
            }
                

            Vector2 v = Owner.Velocity;
            float jumpPenalty = JumpPenalty;
            if (Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.Ice)
            {
                jumpPenalty = Owner.LevelMechanicControl.IcePad.JumpPenaltyFactor;
            }
            // Horizontal speed is scaled by the penalty and vertical speed zeroed before the force
            // is set, so jump height does not depend on fall speed: (6, -2) becomes (3, 0) with
            // the default 0.5, then force (0, 330) at boost 1.
            v.x *= jumpPenalty;
            v.y = 0;
            Owner.Velocity = v;

            Owner.Force = Vector2.up * JumpForce * _powerupJumpBoost;
            
            _lastJumpTime = 0;
            _haveLandedAgain = false;
            
            _extraJump--;
            
            Owner.Spine.PlayJump();
            // The jump effect plays only off surfaces whose normal has y above 0.71, slopes
            // flatter than about 45 degrees, and not while floating.
            if (_lastNormal.y > 0.71f &&!Owner.IsFloating)
            {
                PlayEffect(JumpEffectPrefab, ref _jumpEffect, _lastNormal);
            }

            if(Owner.MainPlayer)
            {
                GameplaySound.PlaySound(Owner, GameplaySound.ESound.JUMP);
            }
           
            Owner.OnJump();
        }

        public override void JumpRemote()
        {
            base.JumpRemote();
            Jump(true);
        }

        public override void Up()
        {
            // Every Up is stored in the bot's memory, including those that end in no jump.
            PlayerAbilityBotv2.AddMemory(new PlayerAbilityBotv2.AIMemoryCell(PlayerAbilityBotv2.EAIAction.UP, Owner));
            if (Owner.CanJump())
            {
                // CanFloatingJump consumes a floating jump, so it runs only after CanJump has
                // passed.
                if (!CanFloatingJump()) return;
                Jump(false);
            }
        }

        private void UpdateGroundCheck()
        {
            if (!Owner || !Owner.GroundHit)
            {
                return;
            }

            if (Owner.GroundHit.collider != null)
            {
                // While floating, the ground counts as reached within the buffs' float distance
                // instead of JumpTraceDistance.
                float checkDist = Owner.IsFloating ? _floatingDistance : JumpTraceDistance;
                if (Owner.GroundHit.distance < checkDist)
                {
                    OnGround(false, Vector3.up);
                }
            }
        }

        public override bool CanJump()
        {
            if (!Owner.Alive)
            {
                //performance
                return false;
            }
            if (_powerupJumpBoost < float.Epsilon)
            {
                return false;
            }
            // Inside volcano airflow a jump is allowed in the air, skipping swimming, cooldown,
            // contact and base checks.
            if (Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.VolcanoAirflow)
            {
                //full jump in air
                return true;
            }
            if (Owner.IsSwimming)
            {
                return false;
            }

            if (_lastJumpTime < _jumpCooldown)
            {
                return false;
            }

            // Ground counts only if touched within the last frame; wall contact counts for one
            // wall trace interval.
            bool canGround = _lastGroundTime <= Time.deltaTime;
            bool canWall = _lastWallTime <= WallCheckTraceTime;
            if (!canGround && !canWall)
            {
                // Off ground and wall, one extra jump is allowed if the owner left the ground
                // under 0.2 seconds ago, last jumped over 0.2 seconds ago and has landed since;
                // Jump spends it by decrementing _extraJump.
                if (_lastGroundTime < _jumpTimeBuffer && _lastJumpTime > _jumpTimeBuffer && _haveLandedAgain)
                {
                    if (_extraJump == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                _extraJump = 1;
            }

            // While floating, an exhausted limited floating-jump count blocks the jump.
            if (Owner.IsFloating && _floatingJumpsCount == 0 && _floatingJumps > 0)
            {
                return false;
            }

            return base.CanJump();
        }

        private void SetRunAnimation()
        {
            if (Owner && !Owner.IsGhost && Owner.Alive && !Owner.IsSlamming() && Owner.GameStarted)
            {
                Owner.Spine.SetBaseMovementAnimation(SpineAnimationHandler.AnimationState.Running);
                // Water or ice overrides the running state; the last state set is the one played.
                if (Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.Water)
                {
                    Owner.Spine.SetBaseMovementAnimation(SpineAnimationHandler.AnimationState.Swimming);
                }
                if (Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.Ice)
                {
                    Owner.Spine.SetBaseMovementAnimation(SpineAnimationHandler.AnimationState.IceSliding);
                }
                Owner.Spine.PlayBaseMovementAnimation(false, Owner);
            }
        }

        private void UpdateWallCheck()
        {
            _wallCheckTraceTimer -= Time.deltaTime;
            if(_wallCheckTraceTimer > 0)
            {
                return;
            }

            _wallCheckTraceTimer = WallCheckTraceTime;

            // A 0.55-unit ray to the right is cast once per WallCheckTraceTime; any hit marks wall
            // contact.
            RaycastHit2D wallHit = Physics2D.Raycast(Owner.transform.position, Vector2.right, 0.55f, GROUND_LAYERMASK);
            if (wallHit.collider)
            {
                _lastWallTime = 0f;
            }
        }

        public override void OnGround(bool landed, Vector3 normal)
        {
            _lastGroundTime = 0;
            SetRunAnimation();

            _floatingJumpsCount = _floatingJumps;

            _lastNormal = normal;

            // Only collision entry passes landed as true, which re-enables the extra air jump and
            // may play the land effect.
            if (landed)
            {
                _haveLandedAgain = true;
                if (normal.y > LandEffectNormal)
                {
                    PlayEffect(LandEffectPrefab, ref _landEffect, normal);
                }
            }
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject)
            {
                // The first contact's normal is passed on; entry reports a landing, stay reports
                // continued contact.
                if (collision.gameObject.layer == FRALayerMask.LEVEL_GROUND ||
                    collision.gameObject.layer == FRALayerMask.WALL)
                {
                    if (Owner)
                    {
                        Owner.OnGround(true, collision.contacts[0].normal);
                    }
                }
            }
            base.OnCollisionEnter2D(collision);
        }

        public override void OnCollisionStay2D(Collision2D collision)
        {
            if (collision.gameObject)
            {
                if (collision.gameObject.layer == FRALayerMask.LEVEL_GROUND ||
                    collision.gameObject.layer == FRALayerMask.WALL)
                {
                    if (Owner)
                    {
                        Owner.OnGround(false, collision.contacts[0].normal);
                    }
                }
            }
            base.OnCollisionStay2D(collision);
        }
    }
}
