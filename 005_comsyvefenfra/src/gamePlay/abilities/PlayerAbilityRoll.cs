/*
 * Handles the player's roll: Down shrinks the polygon collider to RollSize for RollTime seconds,
 * and UpdateSize grows it back once nothing on the Obstacle layer sits overhead. ComputeCollider
 * rebuilds a six-point outline from a width, a height and an offset. _size and _offset hold the
 * standing shape, which swimming swaps for SwimSize and SwimOffset. While the player is blocked,
 * the timer is held at a tiny positive value, so the roll keeps going and jumps are refused; each
 * time the blocked state finds the penalty effect idle, it also plays the effect, cuts speed and
 * plays a sound.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityRoll : PlayerAbility
    {
        /// <summary>
        /// Standing width and height; Size.y also fixes the collider's bottom point and the length
        /// of the overhead ray.
        /// </summary>
        public Vector2 Size = new Vector2(0.5f, 1f);
        public Vector2 RollSize = new Vector2(0.5f, 0.5f);
        private Vector2 _size;
        private Vector2 _offset;

        public Vector2 SwimSize = new Vector2(1f, 0.5f);
        public Vector2 SwimOffset = new Vector2(0f, 0.3f);

        public float RollTime = 1f;
        public float RollInstantSpeedPenalty = 0.8f;

        private float _timer;

        public GameObject RollPenatlyEffect;

        private ParticleSystem _rollPenaltyEffect;
        public float RollSpeedPenaltyMultiplier;

        // what ratio of the height of the collider is that specific component?
        private float colliderTopRatio = 0.25f;
        /// <summary>
        /// The top, middle and bottom ratios add up to 1, so the outline spans the whole height
        /// given.
        /// </summary>
        private float colliderMidRatio = 0.625f;
        private float colliderBotRatio = 0.125f;//botratio is totalheight - (top + mid)

        private float _playerSize = 1f;

        /// <summary>
        /// Builds a hexagon: a bottom point at -Size.y/2, up the left side to a top point, then
        /// down the right side. The bottom follows the standing Size, not the height passed in, so
        /// a smaller shape stays anchored at the feet. For example, with Size.y 1, roll height 0.5
        /// and width 0.5, the left points sit at y -0.4375 and -0.125, the top at 0.0, and x at
        /// ±0.25.
        /// </summary>
        public void ComputeCollider(float width, float height, Vector2 offset)
        {
            var arr = new Vector2[6];
            arr[0] = new Vector2(0f, -Size.y / 2f);
            arr[1] = new Vector2(-width / 2f, arr[0].y + height * colliderBotRatio);
            arr[2] = new Vector2(-width / 2f, arr[1].y + height * colliderMidRatio);
            arr[3] = new Vector2(0f, arr[2].y + height * colliderTopRatio);
            arr[4] = new Vector2(width / 2f, arr[3].y - height * colliderTopRatio);
            arr[5] = new Vector2(width / 2f, arr[4].y - height * colliderMidRatio);


            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] += offset;
            }

            Owner.ChangePolygonSize(arr);
            // These stored values are what GetHeight reports.
            ColliderHeight = height;
            ColliderWidth = width;
        }
        protected override void Awake()
        {
            // The layer index is cached for the overhead raycast mask in CanGrow.
            _obstacleLayer = LayerMask.NameToLayer("Obstacle");
            base.Awake();
        }
        public float ColliderWidth { get; set; }
        public float ColliderHeight { get; set; }
        public override float GetHeight()
        {
            return ColliderHeight;
        }
        protected override void Start()
        {
            _size = Size;
            ComputeCollider(_size.x, _size.y, Vector2.zero);
            if (RollPenatlyEffect)
            {
                // The effect is parented to the player so that it follows them.
                _rollPenaltyEffect = GameObject.Instantiate(RollPenatlyEffect).GetComponent<ParticleSystem>();
                _rollPenaltyEffect.transform.position = Owner.transform.position;
                _rollPenaltyEffect.transform.parent = Owner.transform;
            }
            base.Start();
        }
        protected override void Update()
        {
            UpdateSize();
            base.Update();
        }
        private void UpdateSize()
        {
            if (_timer > 0f)
            {
                _timer -= Time.deltaTime;
                if (_timer <= 0f)
                {
                    if (CanGrow())
                    {
                        if (_rollPenaltyEffect && _rollPenaltyEffect.isPlaying)
                        {
                            _rollPenaltyEffect.Stop();
                        }
                        // Restores the current standing or swim shape along with its offset.
                        ComputeCollider(_size.x, _size.y, _offset);
                    }
                    else
                    {
                        if (_rollPenaltyEffect && !_rollPenaltyEffect.isPlaying && Owner.Alive)
                        {
                            Owner.Spine.PlayRoll();
                            Owner.Velocity = Owner.Velocity * RollSpeedPenaltyMultiplier;
                            _rollPenaltyEffect.Play();

                            if (Owner.MainPlayer)
                            {
                                GameplaySound.PlaySound(Owner, GameplaySound.ESound.SLIDEHITHEAD);
                            }
                        }
                        // Holding the timer just above zero keeps the roll active, so the grow
                        // check runs again next frame and CanJump and CanRoll keep treating the
                        // player as rolling.
                        _timer = 0.001f;
                    }
                }
            }
        }

        int _obstacleLayer;
        private bool CanGrow()
        {
            Vector2 point = Owner.transform.position;
            Vector2 direction = Vector2.up;
            // Casts upward from the player's position for half the standing height, checking
            // against obstacles only.
            RaycastHit2D h = Physics2D.Raycast(point, direction, Size.y * 0.5f, 1 << _obstacleLayer);
            if (h.collider)
            {
                return false;
            }
            return true;
        }

        public override bool CanJump()
        {
            // While rolling, a jump is allowed only when there is room to stand up.
            if (_timer > 0f)
            {
                if (!CanGrow())
                {
                    return false;
                }
            }
            return base.CanJump();
        }

        public override void RollRemote()
        {
            base.RollRemote();
            StartRoll();
        }

        public override float RollingTime()
        {
            // Gives 0 when a roll starts and goes negative as it runs; for example, -0.4 after 0.4
            // seconds of a 1-second roll.
            return _timer - RollTime;
        }

        private void StartRoll()
        {
            _timer = RollTime;
            ComputeCollider(RollSize.x, RollSize.y, Vector2.zero);
            Owner.Spine.PlayRoll();
            // Speed drops at once by this factor, so 10 becomes 8 at 0.8.
            Owner.Velocity *= RollInstantSpeedPenalty;

            if (Owner.MainPlayer)
            {
                GameplaySound.PlaySound(Owner, GameplaySound.ESound.SLIDE);
            }
        }

        private void CancelRoll()
        {
            // Sets the timer just above zero instead of to zero, so that UpdateSize's next tick
            // still reaches the grow check and restores the shape.
            if (_timer > 0f)
            {
                _timer = 0.001f;
            }
        }
        public override void OnJump()
        {
            base.OnJump();
            CancelRoll();
        }
        public override void Down()
        {
            PlayerAbilityBotv2.AddMemory(new PlayerAbilityBotv2.AIMemoryCell(PlayerAbilityBotv2.EAIAction.DOWN, Owner));
            // The DOWN press is recorded before the roll check, so refused presses are recorded
            // too; the network message goes out before the local roll starts.
            if (!Owner.CanRoll())
            {
                return;
            }
            Owner.SendRollMessage();
            StartRoll();
        }

        public override bool CanRoll()
        {
            // No new roll may start while one is running or while a slam is possible.
            if (_timer > 0f)
            {
                return false;
            }
            if (Owner.CanSlam())
            {
                return false;
            }
            return base.CanRoll();
        }

        protected override void ResetBuffs()
        {
            _playerSize = 1.0f;
            base.ResetBuffs();
        }
        
        protected override void ApplyBuffs()
        {
            PowerupModulePlayer[] buffs = GetBuffs();
            for (int i = 0; i < buffs.Length; i++)
            {
                _playerSize *= buffs[i].Size;
            }

            base.ApplyBuffs();
        }

        /// <summary>
        /// Entering water cancels any roll and switches the standing shape, so later grows restore
        /// the swim shape.
        /// </summary>
        public override void OnEnterSwim()
        {
            _size = SwimSize;
            _offset = SwimOffset;
            CancelRoll();
            ComputeCollider(_size.x, _size.y, SwimOffset);
            base.OnEnterSwim();
        }

        /// <summary>
        /// Puts back the standing shape with no offset.
        /// </summary>
        public override void OnExitSwim()
        {
            _size = Size;
            _offset = Vector2.zero;
            ComputeCollider(_size.x, _size.y, Vector2.zero);
            base.OnExitSwim();
        }
    }

}
