/*
 * Drives a Spine character's animation from gameplay calls and per-frame speed input. Track 0
 * carries the body movement (run, fall, climb, slam, roll, idle, arena death), track 1 hand
 * powerup use, track 2 body powerup or avatar death, track 3 arena danger and track 4 infection.
 * Gameplay code pushes speed through SetPlayerSpeed and calls the Play methods; Update then uses
 * that speed to detect climbing, scale playback and blink the eyes. The private _currentState is
 * shared by all of these and decides which transitions are allowed, so most Play methods return
 * early or change nothing when the state forbids them.
 */
namespace com.syvefen.fra.spine {
    using System;
    using Spine;
    using Spine.Unity;
    using UnityEngine;
    using com.syvefen.fra.gamePlay;

    public class SpineAnimationHandler : MonoBehaviour {
        /// <summary>
        /// Body states used by the guards below; because it is named like Spine's own
        /// AnimationState class, that type has to be written as Spine.AnimationState inside this
        /// class.
        /// </summary>
        public enum AnimationState {
            NoState = -1,
            Running = 0,
            Falling = 1,
            Slam = 2,
            Rolling = 3,
			Climb = 4,
			ClimbDown = 5,
            ClimbIdle = 6,
            Other = 7,
            Podium = 8,
            GoalArea = 9,
            Countdown = 10,
            ArenaEliminated = 11,
            Swimming = 12,
            IceSliding = 13
        }

        /// <summary>
        /// Cached in Awake from the same GameObject; every method touching animations depends on it
        /// being present.
        /// </summary>
        private SkeletonAnimation _skeletonAnimation;
        private SpineSetupController _spineSetup;
        [SpineAnimation] public string Run;
        [SpineAnimation] public string Swim;
        [SpineAnimation] public string JumpStart;
        [SpineAnimation] public string Fall;
        [SpineAnimation] public string Climb;
        [SpineAnimation] public string ClimbIde;
        [SpineAnimation] public string ClimbSlide;
        [SpineAnimation] public string FinishingSlide;
        [SpineAnimation] public string Roll;
        [SpineAnimation] public string RollExit;
        [SpineAnimation] public string SlamFallLoop;
        [SpineAnimation] public string SlamFallStart;
        [SpineAnimation] public string SlamStart;
        [SpineAnimation] public string IdleSit;
        [SpineAnimation] public string IdleStand;
        [SpineAnimation] public string PuDrop;
        [SpineAnimation] public string PuThrowLow;
        [SpineAnimation] public string PuThrowHigh;
        [SpineAnimation] public string PuMagnet;
        [SpineAnimation] public string RunBoard;
        /// <summary>
        /// Name of the looping animation that PlayBaseMovementAnimation plays; it starts as Run and
        /// is swapped by StartGame and SetBaseMovementAnimation without being played immediately.
        /// </summary>
        public string BaseMovementAnimation;
		/// <summary>
		/// State that counts as plain movement; Update only ties playback speed to running speed
		/// while _currentState equals it. It defaults to Running, the enum value 0.
		/// </summary>
		private AnimationState _baseMovementState;
        private AnimationState _currentState;
        /// <summary>
        /// Set while climbing is detected; it stops PlayJump, PlayFall and non-forced
        /// PlayBaseMovementAnimation from replacing the climb animations.
        /// </summary>
        private bool _blocked;
        private Bone _powerupBone;

        private float _playerSpeedPercentageX;
        private float _lastSpeedPercentageX;
        private float _playerSpeedY;
        /// <summary>
        /// Counts frames of near-zero vertical speed before climb idle is shown; starting above the
        /// limit of 5 lets the first still phase switch to idle at once.
        /// </summary>
        private int _changeClimbTick = 10;
        private int _changeClimbTickLimit = 5;
        /// <summary>
        /// Counts consecutive slow frames; once it exceeds _changeClimbTickLimit the character is
        /// treated as climbing.
        /// </summary>
        private int _useClimbTick;

        private bool _gameStarted;
        private bool _inGoal;

        /// <summary>
        /// Seconds left of a freeze; while positive, Update sets playback speed to zero.
        /// </summary>
        private float _frozen;

        /// <summary>
        /// Nullable, so a null value is not Dead and does not stop blinking.
        /// </summary>
        public PlayerState? CurrentPlayerState;

        private bool _eyesOpen = true;
        /// <summary>
        /// Once set it is never cleared here, so blinking stays off for the lifetime of this
        /// component.
        /// </summary>
        private bool _cantBlink = false; // stop if any weird hiccups
        private float _openEyesTime;
        private float _closeEyesTime;

        private bool _usesBoard = false;

        public enum DeathAnimationState{
            DEAD,
            INVULNERABLE,
            ALIVE,
            ARENAELIMINATION   
        }

        /// <summary>
        /// With DefaultMix at 0 every pair not listed here switches instantly; the pairs below
        /// crossfade for 0.2, 0.25 or 0.5 seconds, and the order is from-animation then
        /// to-animation, so each direction must be set on its own.
        /// </summary>
        private void SetMixStates(){
            _skeletonAnimation.state.Data.DefaultMix = 0f;
            // start jump
            _skeletonAnimation.state.Data.SetMix(JumpStart, JumpStart, 0.2f);
            _skeletonAnimation.state.Data.SetMix(JumpStart, Run, 0.2f);
            _skeletonAnimation.state.Data.SetMix(JumpStart, RunBoard, 0.2f);
            // runnning to climb
            _skeletonAnimation.state.Data.SetMix(Run, ClimbIde, 0.2f);
            _skeletonAnimation.state.Data.SetMix(Run, Fall, 0.2f);
            // board running to climb
            _skeletonAnimation.state.Data.SetMix(RunBoard, ClimbIde, 0.2f);
            _skeletonAnimation.state.Data.SetMix(RunBoard, Fall, 0.2f);
            // climb idle to climb
            _skeletonAnimation.state.Data.SetMix(ClimbIde, Climb, 0.5f);
            _skeletonAnimation.state.Data.SetMix(ClimbIde, ClimbSlide, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbIde, Run, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbIde, RunBoard, 0.2f);
            // climb to climb idle
            _skeletonAnimation.state.Data.SetMix(Climb, ClimbIde, 0.2f);
            _skeletonAnimation.state.Data.SetMix(Climb, Fall, 0.2f);
            _skeletonAnimation.state.Data.SetMix(Climb, Run, 0.2f);
            _skeletonAnimation.state.Data.SetMix(Climb, RunBoard, 0.2f);
			_skeletonAnimation.state.Data.SetMix(Climb, Climb, 0.2f);
            // climb slide to others
            _skeletonAnimation.state.Data.SetMix(ClimbSlide, Fall, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbSlide, Run, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbSlide, RunBoard, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbSlide, Climb, 0.2f);
            _skeletonAnimation.state.Data.SetMix(ClimbSlide, ClimbIde, 0.2f);
            // Swim
            _skeletonAnimation.state.Data.SetMix(Swim, Fall, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Swim, Run, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Swim, ClimbIde, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Swim, Climb, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Swim, JumpStart, 0.25f);
            _skeletonAnimation.state.Data.SetMix(ClimbIde, Swim, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Climb, Swim, 0.5f);
            _skeletonAnimation.state.Data.SetMix(Fall, Swim, 0.5f);
        }

        #region Unity methods

        /// <summary>
        /// Only looks up components; the mixes and bones are read in Start, after the skeleton has
        /// been set up.
        /// </summary>
        private void Awake(){
            BaseMovementAnimation = Run;    
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
            _spineSetup = GetComponent<SpineSetupController>();
        }

        private void Start() {
            SetMixStates();
            // The slot's bone is cached for GetPuHandLocation.
            _powerupBone = _skeletonAnimation.Skeleton.FindSlot("pu_general").Bone;
            // Requires an entry already on track 0; a random start time between 0 and 1.5 seconds
            // keeps several characters from animating in step.
            _skeletonAnimation.state.GetCurrent(0).Time = UnityEngine.Random.Range(0f, 1.5f);
            _openEyesTime = UnityEngine.Random.Range(0.13f, 0.18f);
            _closeEyesTime = UnityEngine.Random.Range(3, 10);
        }

        /// <summary>
        /// A skeleton without a skin disables blinking permanently rather than being checked again
        /// every frame.
        /// </summary>
        private bool ShouldBlink() {
            if (_cantBlink)
                return false;

            if (CurrentPlayerState == PlayerState.Dead)
                return false;

            if (_currentState == AnimationState.ArenaEliminated)
                return false;

            if (_skeletonAnimation.Skeleton.Skin == null) {
                _cantBlink = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Alternates two countdowns: eyes stay open for a random 3 to 10 seconds, then close for
        /// 0.13 to 0.18 seconds. If a countdown runs out while ShouldBlink refuses, it stays at or
        /// below zero and the switch happens on the first frame that allows it.
        /// </summary>
        private void UpdateBlink() {
            if (_eyesOpen) {
                _closeEyesTime -= Time.deltaTime;
                if (_closeEyesTime <= 0f && ShouldBlink()) {
                    _eyesOpen = false;
                    _openEyesTime = UnityEngine.Random.Range(0.13f, 0.18f);
                    try {
                        // Any exception from setting the attachment turns blinking off for good,
                        // so a bad skin logs one error instead of one per blink.
                        _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_closed");
                    } catch (System.Exception e) {
                        Debug.LogError(e);
                        _cantBlink = true;
                    }
                }
            } else {
                _openEyesTime -= Time.deltaTime;
                if (_openEyesTime <= 0f && ShouldBlink()) {
                    _eyesOpen = true;
                    _closeEyesTime = UnityEngine.Random.Range(3f, 10f);
                    try {
                        _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_default");
                    } catch (System.Exception e) {
                        Debug.LogError(e);
                        _cantBlink = true;
                    }
                }
            }
        }

		/// <summary>
		/// The board choice is read only here, from the setup controller, and the base animation is
		/// forced so it replaces whatever pre-game animation was on track 0.
		/// </summary>
		public void StartGame() {
            _usesBoard = _spineSetup.UsingBoard;
			_gameStarted = true;
            BaseMovementAnimation = _usesBoard ? RunBoard : Run;
			PlayBaseMovementAnimation(true);
		}

        /// <summary>
        /// An arena-eliminated character keeps its elimination animation. Otherwise the character
        /// is treated as grounded when the ground hit has a collider closer than 0.1 units; then
        /// the finishing slide replaces track 0, and if not, a falling loop is queued. OnGround and
        /// Update later switch GoalArea to idle.
        /// </summary>
        public void InGoal(Player player) {
            if(_currentState != AnimationState.ArenaEliminated) {
                _inGoal = true;
                _currentState = AnimationState.GoalArea;
                ClearEffects();
                var playGroundedAnimation = player.GroundHit.collider != null && player.GroundHit.distance < 0.1f;
                if (playGroundedAnimation) {
                    SetAnimation(FinishingSlide, true);
                } else {
                    AddAnimation(Fall, true, 0);
                }
            }
		}

        /// <summary>
        /// The finishing slide runs once, then the standing idle loop is queued after it.
        /// </summary>
        public void PlayShopAnimation(int itemId){
            SetAnimation(FinishingSlide, false);
            AddAnimation(IdleStand, true, 0f);
        }
        
        public Vector2 GetBonePosition(string n){
            return _spineSetup.GetBonePosition(n);
        }

        public Vector2 GetLocalBonePosition(string n){
            return _spineSetup.GetLocalBonePosition(n);
        }

        /// <summary>
        /// Replaces any remaining freeze time rather than adding to it; UpdateFrozen counts it
        /// down.
        /// </summary>
        public void FreezeAnimations(float duration) {
            _frozen = duration;
        }

        #endregion

        /// <summary>
        /// Runs every frame before the game reaches the goal. Below 20 percent horizontal speed,
        /// frames where speed did not rise by at least 0.1 count toward climbing; for example six
        /// frames at 0.15 bring _useClimbTick to 6, which exceeds the limit of 5, so the character
        /// is blocked as climbing. Vertical speed then picks the view: above 0.5 resets the idle
        /// counter, below -2 plays the slide down, and between -0.5 and 0.5 shows climb idle after
        /// 5 such frames.
        /// </summary>
        private void UpdateClimbStates() {
            if (_playerSpeedPercentageX < 0.200) {
                // Falling, slamming, rolling, swimming and podium states own their animations, so
                // low speed in them is not taken as climbing.
                if(_currentState == AnimationState.Slam || _currentState == AnimationState.Falling ||
                _currentState == AnimationState.Podium || _currentState == AnimationState.Rolling || _currentState == AnimationState.Swimming) {
                    _blocked = false;
                    return;
                }
                if (_playerSpeedPercentageX < _lastSpeedPercentageX + 0.1f) {
                    _useClimbTick++;
                } else {
                    _useClimbTick = 0;
                }
                _lastSpeedPercentageX = _playerSpeedPercentageX;
                if (!ShouldPlayClimb())
                    return;
                _blocked = true;
                if (_playerSpeedY > 0.5f) {
                    _changeClimbTick = 0;
                } else if (_playerSpeedY < -2f) {
                    _changeClimbTick = 0;
                    PlayClimbSlideDown();
                } else if (_playerSpeedY < 0.5f && _playerSpeedY > -0.5f) {
                    _changeClimbTick++;
                    if (_changeClimbTick < _changeClimbTickLimit)
                        return;
                    PlayClimbIdle();
                }
            } else {
                // Moving fast again resets the climb counters and sets the idle counter to the
                // limit, so a later still phase reaches climb idle on its first frame.
                _changeClimbTick = _changeClimbTickLimit;
                _useClimbTick = 0;
                _blocked = false;
            }
        }

        /// <summary>
        /// Shared by UpdateClimbStates and PlayJump, so a jump during a detected climb plays the
        /// climb animation instead.
        /// </summary>
        private bool ShouldPlayClimb() {
            // Do not climb on ice
            if (_currentState == AnimationState.IceSliding)
                return false;
            
            return _useClimbTick > _changeClimbTickLimit;
        }

        private void UpdateFrozen() {
            if (_frozen > 0) {
                _frozen -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Only acts once the goal has been reached; landing there switches to the standing idle.
        /// </summary>
        public void OnGround(bool landed, Vector3 normal) {
            if (landed && _currentState == AnimationState.GoalArea) {
                PlayIdle(true);
            }
        }

        /// <summary>
        /// Order matters: the freeze countdown and blink run every frame, and only after the game
        /// starts and before the goal do climb detection and playback speed apply.
        /// </summary>
        private void Update() {
            UpdateFrozen();
            UpdateBlink();
            if (_inGoal) {
                // PlayIdle moves the state to Other, so this fires once rather than restarting
                // idle every frame.
                if (_currentState == AnimationState.GoalArea && _playerSpeedPercentageX < 0.1f) {
                    PlayIdle(true);
                }
            } else {
                if (_gameStarted) {
                    if(_currentState != AnimationState.ArenaEliminated) {
                        UpdateClimbStates();
                        // TimeScale applies to every track, so a freeze also stops hand, powerup
                        // and arena animations; it returns to a normal speed through the branches
                        // below once _frozen reaches zero.
                        if (_frozen > 0) {
                            _skeletonAnimation.state.TimeScale = 0f;
                        }
                        else if(_currentState == _baseMovementState) {
                            // Playback speed follows running speed, so at 60 percent speed the run
                            // plays at 0.6 times normal.
                            var movementPerc = _playerSpeedPercentageX;
                            // On ice the animation name is chosen again from speed, but playback
                            // is fixed at 1.5 times normal regardless of speed.
                            if (_currentState == AnimationState.IceSliding) {
                                BaseMovementAnimation = DecideOnIceAnimation();

                                movementPerc = 1.5f;
                            }
                            _skeletonAnimation.state.TimeScale = movementPerc;
                        }else if(_skeletonAnimation.state.TimeScale != 1){
                            _skeletonAnimation.state.TimeScale = 1;
                        }
                    }
                }
            }
        }

        public void PlayTrail(bool b) {
            _spineSetup.PlayTrail(b);
        }

        /// <summary>
        /// Called by gameplay each frame; the values are only stored here and read by Update,
        /// UpdateClimbStates and DecideOnIceAnimation.
        /// </summary>
        public void SetPlayerSpeed(float percentageX, float speedY) {
            _playerSpeedPercentageX = percentageX;
            _playerSpeedY = speedY;
        }

        /// <summary>
        /// The attachment name is built from the numeric powerup type, as in "powerups/3"; an
        /// exception from Spine is swallowed and reported only as false.
        /// </summary>
        private bool SetHandImage(int powerupType) {
            try {
                _skeletonAnimation.Skeleton.SetAttachment("pu_general", "powerups/" + powerupType);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Same as SetHandImage but on the rocket slot used by the body animations on track 2.
        /// </summary>
        private bool SetBodyImage(int powerupType) {
            try {
                _skeletonAnimation.Skeleton.SetAttachment("pu_rocket", "powerups/" + powerupType);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Signature matches a Spine track entry event handler, which is why it takes a state and
        /// track index it does not use.
        /// </summary>
        private void RemoveHandImage(Spine.AnimationState state, int trackIndex) {
            _skeletonAnimation.Skeleton.SetAttachment("pu_general", null);
        }

        public void PlayUseAnimation(string animationName, int powerupType) {
            // Resets effect attachments and the handheld bone scale before the new hand animation
            // starts.
            ClearEffects();
            var track = SetHandAnimation(animationName);
            // The hook belongs to this entry only. The powerup image is cleared when the entry
            // ends, including when another hand animation replaces it, so the new image is set
            // after the replaced entry has ended.
            SetHandImage(powerupType);
            track.End += RemoveHandImage;
        }

        /// <summary>
        /// Looping on track 2 keeps it on top of whatever track 0 plays until
        /// ClearAvatarPowerupAnimations clears the track.
        /// </summary>
        public void PlayAvatarDeathAnimation(string animationName, int powerupType) {
            SetBodyImage(powerupType);
            _skeletonAnimation.state.SetAnimation(2, animationName, true);
        }

        /// <summary>
        /// Clears both rocket attachments as well as the track, since clearing the track alone
        /// would leave the last attachments showing.
        /// </summary>
        public void ClearAvatarPowerupAnimations() {
            _skeletonAnimation.Skeleton.SetAttachment("pu_rocket", null);
            _skeletonAnimation.Skeleton.SetAttachment("pu_rocket_effect", null);
            _skeletonAnimation.state.ClearTrack(2);
        }

        public void PlayAvatarPowerupAnimation(string animationName, int powerupType) {
            SetBodyImage(powerupType);
            _skeletonAnimation.state.SetAnimation(2, animationName, true);
        }

        /// <summary>
        /// DEAD hides the mesh and moves the state to Other; INVULNERABLE shows it again with a
        /// bandage; ARENAELIMINATION shows it, removes the bandage and sets the state that stops
        /// climb detection, playback scaling and blinking in Update.
        /// </summary>
        public void SetDeathAnimation(DeathAnimationState state) {
            switch(state){
                case DeathAnimationState.ALIVE:
                    _spineSetup.ToggleBandage(false);
                    break;
                case DeathAnimationState.DEAD:
                    _currentState = AnimationState.Other;
                    ClearEffects();
                    GetComponent<MeshRenderer>().enabled = false;
                    break;
                case DeathAnimationState.INVULNERABLE:
                    _spineSetup.ToggleBandage(true);
                    GetComponent<MeshRenderer>().enabled = true;
                    break;
                case DeathAnimationState.ARENAELIMINATION:
                    _currentState = AnimationState.ArenaEliminated;
                    _spineSetup.ToggleBandage(false);
                    ClearEffects();
                    GetComponent<MeshRenderer>().enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Without force, a character already idle (Other) or on the podium is left alone, so
        /// repeated calls do not restart the idle loop.
        /// </summary>
        public void PlayIdle(bool loop = true, bool force = false) {
            if (force || (_currentState != AnimationState.Other && _currentState != AnimationState.Podium)) {
                _currentState = AnimationState.Other;
                SetAnimation(IdleStand, loop);
                ClearSlamEffects();
            }
        }

        /// <summary>
        /// Same guard as PlayIdle without a force option, and slam effects are not cleared here.
        /// </summary>
        public void PlayIdleSit(bool loop = true) {
            if (_currentState != AnimationState.Other && _currentState != AnimationState.Podium) {
                _currentState = AnimationState.Other;
                SetAnimation(IdleSit, loop);
            }
        }

        /// <summary>
        /// Setting _inGoal stops Update's climb and speed logic, so the time scale is reset here
        /// because nothing else would undo a freeze or slow run. The Podium state then blocks
        /// PlayIdle, PlayIdleSit and PlayBaseMovementAnimation.
        /// </summary>
        public void PlayPodium() {
            _inGoal = true;
            ClearEffects();
            _skeletonAnimation.state.TimeScale = 1;
            _currentState = AnimationState.Podium;
            GetComponent<MeshRenderer>().enabled = true;
            SetAnimation(IdleStand, true);
        }

        private void ClearSlamEffects() {
            _skeletonAnimation.Skeleton.SetAttachment("slam_effect", null);
        }

        /// <summary>
        /// The guard keeps a second slam from restarting the sequence; the queue runs start, fall
        /// start, then a looping fall on track 0.
        /// </summary>
        public void PlaySlam() {
            if (_currentState != AnimationState.Slam) {
                ClearSlamEffects();
                _currentState = AnimationState.Slam;
                SetAnimation(SlamStart, false);
                AddAnimation(SlamFallStart, false, 0f);
                AddAnimation(SlamFallLoop, true, 0f);
            }
        }

        /// <summary>
        /// Also resets the handheld bone scale to 1 on both axes, undoing any scaling left by
        /// powerup animations.
        /// </summary>
        private void ClearEffects() {
            ClearSlamEffects();
            _skeletonAnimation.Skeleton.SetAttachment("pu_gun_effect", null);
            _skeletonAnimation.Skeleton.SetAttachment("pu_magnet_effect", null);
            _skeletonAnimation.Skeleton.SetAttachment("pu_rocket_effect", null);
            var handBone = _skeletonAnimation.Skeleton.FindBone("handheld");
            handBone.ScaleX = 1;
            handBone.ScaleY = 1;
        }

        /// <summary>
        /// Returns the bone's X and Y as stored on the bone, not a world position, and logs them on
        /// every call.
        /// </summary>
        public Vector3 GetPuHandLocation() {
            Debug.Log("x " + _powerupBone.X + " y " + _powerupBone.Y);
            return new Vector3(_powerupBone.X, _powerupBone.Y, 0);
        }

        /// <summary>
        /// Has no state guard, so it interrupts anything on track 0; after the roll and its exit
        /// the current base movement loops.
        /// </summary>
        public void PlayRoll() {
            _currentState = AnimationState.Rolling;
            SetAnimation(Roll, false);
            AddAnimation(RollExit, false, 0);
            AddAnimation(BaseMovementAnimation, true, 0);
        }

        /// <summary>
        /// During a detected climb the jump becomes a climb pull-up followed by a looping slide,
        /// and the idle counter is reset so climb idle needs 5 still frames again. Otherwise a jump
        /// starts only if not already falling and not blocked.
        /// </summary>
        public void PlayJump() {
            if (ShouldPlayClimb()) {
                _changeClimbTick = 0;
                _currentState = AnimationState.ClimbDown;
                SetAnimation(Climb, false);
                AddAnimation(ClimbSlide, true, 0);

            } else if (_currentState != AnimationState.Falling && !_blocked) {
                _currentState = AnimationState.Falling;
                SetAnimation(JumpStart, false);
                AddAnimation(Fall, true, 0.2f);
            }
        }

        /// <summary>
        /// Force skips the state and _blocked checks. A swimming character goes back to its base
        /// movement instead of falling, still subject to that method's guards.
        /// </summary>
        public void PlayFall(bool force = false, Player player = null) {
            if (force || (_currentState != AnimationState.Falling && _currentState != AnimationState.Slam && _currentState != AnimationState.Rolling && !_blocked)) {
                ClearSlamEffects();
                if (_currentState == AnimationState.Swimming) {
                    PlayBaseMovementAnimation(false);
                } else {
                    _currentState = AnimationState.Falling;
                    SetAnimation(Fall, true);
                }
            }
        }

        /// <summary>
        /// The state check keeps the slide from restarting every frame UpdateClimbStates calls it.
        /// </summary>
        private void PlayClimbSlideDown() {
            if (_currentState != AnimationState.ClimbDown) {
                _currentState = AnimationState.ClimbDown;
                SetAnimation(ClimbSlide, true);
            }
        }

        private void PlayClimbIdle() {
            if (_currentState != AnimationState.ClimbIdle) {
                _currentState = AnimationState.ClimbIdle;
                SetAnimation(ClimbIde, true);
                ClearSlamEffects();
            }
        }

        /// <summary>
        /// Only the alpha channel changes; the skeleton's existing RGB tint is kept.
        /// </summary>
        public void SetCharacterAlpha(float alpha) {
            var color = _skeletonAnimation.Skeleton.GetColor();
            color.a = alpha;
            _skeletonAnimation.Skeleton.SetColor(color);
        }

        /// <summary>
        /// A null player counts as not swimming. The main condition groups as (state or animation
        /// differs from base, and not blocked) or overrideRun, so override bypasses _blocked and
        /// the sameness check but not the slam or roll guards. An active roll, roll exit or jump
        /// start is left to finish, and a slam only gives way while swimming.
        /// </summary>
        public void PlayBaseMovementAnimation(bool overrideRun, Player p=null) {
            bool isSwimming = p && p.IsSwimming;
            if (_currentState == AnimationState.Podium) {
                return;
            }

            if (_skeletonAnimation == null) {
                return;
            }

            if (_skeletonAnimation.state == null) {
                return;
            }

            if (_skeletonAnimation.state.GetCurrent(0) == null) {
                return;
            }
            // Spine's track entry converts to the playing animation's name, which is compared with
            // the configured names below.
            var currentAnim = _skeletonAnimation.state.GetCurrent(0).ToString();
            if ((_currentState != _baseMovementState || currentAnim != BaseMovementAnimation) && !_blocked || overrideRun) {
                if (_currentState == AnimationState.Slam && !isSwimming) {
                    return;
                }
                
                if (_currentState == AnimationState.Rolling || _currentState == AnimationState.Falling) {
                    if (currentAnim == Roll || currentAnim == RollExit || currentAnim == JumpStart) {
                        return;
                    }
                }
                
                _currentState = _baseMovementState;
                SetAnimation(BaseMovementAnimation, true);
                ClearSlamEffects();
            }
        }

        /// <summary>
        /// Track 0 holds the body movement; SetAnimation replaces what is there, while AddAnimation
        /// queues after it.
        /// </summary>
        private TrackEntry SetAnimation(string animation, bool loop) {
            return _skeletonAnimation.state.SetAnimation(0, animation, loop);
        }

        /// <summary>
        /// Track 1 plays once so the hand animation layers over the body movement on track 0.
        /// </summary>
        private TrackEntry SetHandAnimation(string animation) {
            return _skeletonAnimation.state.SetAnimation(1, animation, false);
        }

        private void AddAnimation(string animation, bool loop, float delay) {
            _skeletonAnimation.state.AddAnimation(0, animation, loop, delay);
        }

        public Skeleton GetSkeleton(){
            return _skeletonAnimation.skeleton;
        }

        public SpineSetupController GetSpineSetupController() {
            return _spineSetup;
        }

        /// <summary>
        /// Track 3 plays the enter animation once and then loops the pre-loop animation until
        /// PlayArenaDangerDeactive replaces it with the exit.
        /// </summary>
        public void PlayArenaDangerActive() {
            _skeletonAnimation.state.SetAnimation(3, "death_arena_pre_enter", false);
            _skeletonAnimation.state.AddAnimation(3, "death_arena_pre_loop", true, 0);
        }

        public void PlayArenaDangerDeactive() {
            _skeletonAnimation.state.SetAnimation(3, "death_arena_pre_exit", false);
        }

        /// <summary>
        /// Track 4 plays the given animation once, independent of the body track.
        /// </summary>
        public void PlayInfection(string animName){
            _skeletonAnimation.state.SetAnimation(4, animName, false);
        }

        /// <summary>
        /// The time scale is reset first, since Update may have left it at zero or a running speed;
        /// the death start then loops into the death loop on track 0.
        /// </summary>
        public void PlayArenaDeath(Player player) {
            _skeletonAnimation.state.TimeScale = 1;
            SetAnimation("death_arena_start", false);
            AddAnimation("death_arena_loop", true, 0f);
            DeathAnimationController.Instance.PlayArenaElimination(player);
        }

        /// <summary>
        /// Only the base state and animation name change; nothing plays until
        /// PlayBaseMovementAnimation runs. States other than the three handled keep the previous
        /// name, and switching to swimming also lifts any climb block.
        /// </summary>
        public void SetBaseMovementAnimation(AnimationState state) {
            _baseMovementState = state;
            switch (state) {
                case AnimationState.Running:
                    BaseMovementAnimation = _usesBoard ? RunBoard : Run;
                break;
                case AnimationState.Swimming:
                    BaseMovementAnimation = Swim;
                    _blocked = false;
                break;
                case AnimationState.IceSliding:
                    BaseMovementAnimation = DecideOnIceAnimation();
                break;
            }
            
        }

        /// <summary>
        /// Above 80 percent speed the board animation is used on ice, otherwise the normal run,
        /// whatever StartGame chose.
        /// </summary>
        public string DecideOnIceAnimation() {
            return (_playerSpeedPercentageX > 0.8f) ? RunBoard : Run;
        }

        /// <summary>
        /// Replaces the looping death animation on track 0 with the end animation, played once.
        /// </summary>
        public void PlayArenaDeathEnd() {
            SetAnimation("death_arena_end", false);
        }

        /// <summary>
        /// Plays once on track 0 with no animation queued after it.
        /// </summary>
        public void PlayDrinkXpPotionAnimation() {
            SetAnimation("misc_potion", false);
        }
    }
}
