/*
 * Runs one racer in a 2D physics race. It owns a Rigidbody2D and forwards almost every gameplay
 * event (input, collisions, water, hits, kills, powerups, finishing) to PlayerAbility copies that
 * Start clones from the MyAbilities templates. Main and bot players report their position,
 * actions, hits and powerup events to a GameServerModule when the scene holds a networking object.
 * Remote players instead own an InterpolatedPlayer ghost that UpdateGhostPosition feeds, and each
 * Update pulls the body toward that ghost with forces or snaps. The call order is Awake, then
 * Start, then StartGame, which enables per-frame respawn, invulnerability and sending, and
 * FinishGame ends the race.
 */
namespace com.syvefen.fra.gamePlay
{
    using com.syvefen.core.log;
    using com.syvefen.fra.gamePlay.abilities;
    using com.syvefen.fra.gamePlay.objects;
    using com.syvefen.fra.model;
    using com.syvefen.fra.network.gameserver;
    using com.syvefen.fra.powerups;
    using com.syvefen.fra.spine;
    using com.syvefen.fra.ui;
    using com.syvefen.fra.utils;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// All game logic regarding the player.
    /// This is the core game code mostly defining the playing experience.
    /// There is one version of this script for actual player entities and one ghost prefab (own gameobject) for the ghost representation of the player.
    /// All updates we get are regarding the ghost version (Position updates from the network, etc.). 
    /// This code has then to either predict the next ghost position based on local simulation, ghost position updates or a mixture of it (see UpdateGhostPosition and MoveTowardsGhostPosition)
    /// </summary>
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Values broadcast through AbilityRequest to every ability's Request; the GroundHit getter
        /// issues REQUEST_GROUND before it reads the stored hit.
        /// </summary>
        public enum EAbilityRequest
        {
            INVALID,

            //Input and Controles
            REQUEST_GROUND,
            REQUEST_ROULETTE,
            REQUEST_ROULETTE_RESET,
        }

        /// <summary>
        /// Tells UpdateGhostPosition whether a message may be dropped while
        /// _ignorePositionUpdateCount is positive: ACTION and PLAYER_FINISH always get through,
        /// UPDATE_POSITION is dropped and uses up one skip, NORMAL is dropped without using one.
        /// </summary>
        public enum EGhostMessageType
        {
            NORMAL,
            UPDATE_POSITION,
            ACTION,
            PLAYER_FINISH,
        }

        /// <summary>
        /// Single-bit layer masks for bits 11 and 14; GROUND_MASK is their union, so a query made
        /// with it matches both layers.
        /// </summary>
        public const int TERRAIN_MASK = (1 << 11);
        public const int BREAKABLE_MASK = (1 << 14);
        public const int GROUND_MASK = (1 << 11) | (1 << 14);

        #region Player properties

        /// <summary>
        /// PlayerIdentity is the numeric id put into every outgoing message as sender and compared
        /// against hit owners; PlayerId is the string used for the friend lookup in SetPlayerData.
        /// </summary>
        public string PlayerId { get; private set; }
        public int PlayerIdentity { get; private set; }
        public string PlayerName { get; internal set; }
        /// <summary>
        /// Profile fields filled together by SetPlayerData; nothing in this class checks them.
        /// </summary>
        public List<int> ClanEmblem = null;
        public string ClanName { get; internal set; }
        public string ClanId { get; internal set; }
        public int Level = 0;
        public int League = 0;
        public int Prestige = 0;
        public int Icon = 0;

        /// <summary>
        /// Handed unchanged to each ability's AddPowerup when the first ability that accepts a
        /// powerup is looked for.
        /// </summary>
        public List<int> PowerUps = null;

        /// <summary>
        /// Computed once in SetPlayerData from the friends state in Storage; it is not refreshed
        /// later.
        /// </summary>
        public bool IsFriend { get; private set; }
        public Renderer Renderer = null;

        #endregion

        private const float SnapToPositionDistance = 10f;
        private const float ForcePushToPositionMaxLength = 5f;

        /// <summary>
        /// Starts at -1; the PowerupInventory setter reacts only to a change, and only positive
        /// values trigger pickup notifications and messages.
        /// </summary>
        private int _powerupInventory = -1;
        /// <summary>
        /// MyAbilities holds the templates that InitAbilities instantiates; _myAbilities holds the
        /// live copies that every forwarding loop iterates, so it stays empty, and all forwarding
        /// does nothing, until Start has run.
        /// </summary>
        public List<PlayerAbility> MyAbilities = new List<PlayerAbility>();
        private List<PlayerAbility> _myAbilities = new List<PlayerAbility>();
        /// <summary>
        /// SetTargetPlayerModelPosition reads its localPosition, so it must be assigned before that
        /// call.
        /// </summary>
        public Transform PlayerModel = null;

        /// <summary>
        /// Target, previous position and elapsed time together give a caller what it needs to blend
        /// the model between two positions; UpdateTimers advances the elapsed time every frame.
        /// </summary>
        private Vector3 _targetPlayerModelPosition;
        public float TimeSinceSetTargetModelPosition { get; private set; }
        public Vector3 PrevTargetPlayerModelPosition { get; private set; }

        /// <summary>
        /// Kill increments this on the owner of a killing powerup, except when the owner is the
        /// victim.
        /// </summary>
        public int Kills { get; set; }
        /// <summary>
        /// Velocity, Gravity, Drag, Force and Simulated wrap this body and copy each change to the
        /// ghost when ghost logic applies.
        /// </summary>
        protected Rigidbody2D Body { get; private set; }
        public PolygonCollider2D Collider { get; set; }

        /// <summary>
        /// Awake treats the game as networked exactly when an object named
        /// GameServerNetworking(Clone) exists, and writes that into the static
        /// GameController.IsNetworkGame, which every later send path checks.
        /// </summary>
        void Awake()
        {
            Body = GetComponent<Rigidbody2D>();
            Collider = GetComponent<PolygonCollider2D>();
            // The first Find only tests for the object; the second fetches it again to take its
            // GameServerModule, which stays null in offline games.
            if(GameObject.Find("GameServerNetworking(Clone)"))
            {
                _gameServerModule = GameObject.Find("GameServerNetworking(Clone)").GetComponent<GameServerModule>();
                GameController.IsNetworkGame = true;
            } else
            {
                GameController.IsNetworkGame = false;
            }

            // Roulette is read in OnPowerupEvent_Create to choose a target player;
            // PowerupIndicator starts at None.
            Roulette = -1;
            PowerupIndicator = PowerupIndicator.None;

            // Reading LevelMechanicControl creates the component if it is absent, and the values
            // below overwrite whatever it held, so every player starts from the same airflow,
            // swimming and ice tuning.
            LevelMechanicControl.VolcanoAirflow.Enabled = true;
            LevelMechanicControl.VolcanoAirflow.EffectMultiplier = 1f;

            LevelMechanicControl.Swimming.Enabled = true;
            LevelMechanicControl.Swimming.EffectMultiplier = 1f;
            LevelMechanicControl.Swimming.Drag = 0f;
            LevelMechanicControl.Swimming.EntrySpeedReduction = new Vector2(1f, 0.6f);

            LevelMechanicControl.IcePad.Enabled = true;
            LevelMechanicControl.IcePad.EffectMultiplier = 1f;
            LevelMechanicControl.IcePad.AccelerationFactor = 0.2f;
            LevelMechanicControl.IcePad.MaxSpeedFactor = 1.9f;
            LevelMechanicControl.IcePad.JumpPenaltyFactor = 0.9f;

            // IsSwimming compares this effect type against Water, so a fresh player never counts
            // as swimming.
            LevelMechanicControl.CurrentEffectType = LevelAreaEffect.Normal;

            // Entering and leaving water run OnEnterSwim and OnExitSwim, which also play sounds;
            // touching and untouching water only forward to abilities.
            LevelMechanicControl.OnEnterWater = OnEnterSwim;
            LevelMechanicControl.OnExitWater = OnExitSwim;
            LevelMechanicControl.OnTouchWater = OnTouchWater;
            LevelMechanicControl.OnUnTouchWater = OnUnTouchWater;

            // Used by the swim and applause sounds; those calls read fields from it directly.
            _playerSounds = GetComponent<PlayerSounds>();
        }

        /// <summary>
        /// Forwards the level mechanic's water-touch event to each ability, in list order.
        /// </summary>
        private void OnTouchWater()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnTouchWater();
            }
        }

        /// <summary>
        /// Counterpart of OnTouchWater, forwarded the same way.
        /// </summary>
        private void OnUnTouchWater()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnUnTouchWater();
            }
        }

        #region Ghost Properties

        /// <summary>
        /// CreateGhost instantiates this prefab. _ghost stays null for local players and again
        /// after DestroyGhost, so every ghost access goes through ShouldUpdateGhostLogic.
        /// </summary>
        public GameObject GhostPrefab = null;
        private InterpolatedPlayer _ghost = null;
        private PolygonCollider2D _ghostCollider;
        /// <summary>
        /// SendArenaCheckpointPassed sends this count as it stands; nothing in this class changes
        /// it.
        /// </summary>
        public int ArenaCheckpointPassed = 0;
        #endregion

        /// <summary>
        /// Filled by ApplyDeBuff and emptied by RemoveDeBuff; a defensive ActiveBuff keeps new
        /// entries out.
        /// </summary>
        private List<Powerup> _activeDeBuffs = new List<Powerup>();

        private PlayerAbilitySpine _spine;
        private LevelMechanicControlObject _levelMechanicControl;
        private PlayerSounds _playerSounds;

        /// <summary>
        /// Lazily resolves the spine: it looks in children first, otherwise adds the component to
        /// this object, and calls InitSpine only while the cached field is empty. Because Unity
        /// treats destroyed components as false, a destroyed spine is resolved and initialised
        /// again on the next read.
        /// </summary>
        public PlayerAbilitySpine Spine
        {
            get
            {
                if(!_spine)
                {
                    _spine = GetComponentInChildren<PlayerAbilitySpine>();
                    if(!_spine) { _spine = gameObject.AddComponent<PlayerAbilitySpine>(); _spine.transform.SetParent(transform); }
                    if(_spine) { _spine.InitSpine(this); }
                }

                return _spine;
            }
        }

        /// <summary>
        /// Created on first read through ConnectLevelMechanicControl; Awake is the first reader,
        /// since it sets the mechanic defaults there.
        /// </summary>
        public LevelMechanicControlObject LevelMechanicControl
        {
            get
            {
                if(!_levelMechanicControl)
                {
                    ConnectLevelMechanicControl();
                }
                return _levelMechanicControl;
            }
        }

        /// <summary>
        /// Setting it changes the body and, for a remote player with a ghost, the ghost's
        /// GhostPlayer as well. Paths that write Body.velocity directly, such as
        /// UpdateGhostPosition and ForcePlayerToGhost, do not copy to the ghost.
        /// </summary>
        public Vector2 Velocity
        {
            get { return Body.velocity; }
            set
            {
                Body.velocity = value;
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.GhostPlayer.Velocity = value;
                }
            }
        }

        /// <summary>
        /// Reuses an existing LevelMechanicControlObject on this object or adds a new one.
        /// </summary>
        private void ConnectLevelMechanicControl()
        {
            _levelMechanicControl = gameObject.GetComponent<LevelMechanicControlObject>() ?? gameObject.AddComponent<LevelMechanicControlObject>();
        }

        /// <summary>
        /// Seconds of freeze left: Frozen is true while this is above zero, and UpdateFrozen counts
        /// it down and calls Respawn when it runs out.
        /// </summary>
        float _frozen = 0f;
        int _postGoalMessages = 2;
        /// <summary>
        /// Set only by OnSetPodium; nothing in this class resets it.
        /// </summary>
        private bool _onPodium = false;

        /// <summary>
        /// Gravity scale of the body, mirrored to the ghost's GhostPlayer in the same way as
        /// Velocity.
        /// </summary>
        public float Gravity
        {
            get
            {
                return Body.gravityScale;
            }
            set
            {
                Body.gravityScale = value;
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.GhostPlayer.Body.gravityScale = value;
                }
            }
        }

        /// <summary>
        /// Linear drag of the body, mirrored to the ghost through its Drag property.
        /// </summary>
        public float Drag
        {
            get
            {
                return Body.drag;
            }
            set
            {
                Body.drag = value;
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.GhostPlayer.Drag = value;
                }
            }
        }

        /// <summary>
        /// Write-only: each assignment adds the force once to the body, and the same value is
        /// handed to the ghost's GhostPlayer.
        /// </summary>
        public Vector2 Force
        {
            set
            {
                Body.AddForce(value);
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.GhostPlayer.Force = value;
                }
            }
        }

        /// <summary>
        /// Write-only switch for the physics simulation; OnSetPodium turns it off, and the ghost is
        /// switched together with the body.
        /// </summary>
        public bool Simulated
        {
            set
            {
                Body.simulated = value;
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.GhostPlayer.Simulated = value;
                }
            }
        }

        /// <summary>
        /// The setter does nothing for an unchanged value. Otherwise the main player's icon is
        /// refreshed, and for a positive id a local player tells its own abilities at once while
        /// SendPickedUpPowerupMessage reports it to the server. For example 0 → 7 does all three, 7
        /// → 7 does nothing, and 7 → 0 only refreshes the icon.
        /// </summary>
        public int PowerupInventory
        {
            get { return _powerupInventory; }
            set
            {
                if (_powerupInventory != value)
                {
                    _powerupInventory = value;
                    if (MainPlayer)
                    {
                        Powerup.ShowPowerupIcon(this, _powerupInventory);
                    }
                    if (value > 0)
                    {
                        if (IsLocalPlayer)
                        {
                            OnLocalPickupPowerupMessage(PlayerIdentity, value);
                        }
                        SendPickedUpPowerupMessage(value);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the ghost and its GhostPlayer first and this transform last, so for remote players
        /// MoveTowardsGhostPosition sees little or no offset right after a teleport.
        /// </summary>
        public Vector3 TeleportPosition
        {
            set
            {
                if (ShouldUpdateGhostLogic())
                {
                    _ghost.transform.position = value;
                    if (_ghost.GhostPlayer)
                    {
                        _ghost.GhostPlayer.transform.position = value;
                    }
                }
                transform.position = value;
            }
        }

        /// <summary>
        /// Dead and Active are separate checks: while FinishRequested or Finished, both IsDead and
        /// Alive are false.
        /// </summary>
        public bool IsDead
        {
            get { return _currentState == PlayerState.Dead; }
        }

        public bool Alive
        {
            get { return _currentState == PlayerState.Active; }
        }

        public bool Invulnerable
        {
            get { return _invulnerable; }
        }

        /// <summary>
        /// Based on the effect type the level mechanic reports, not on collider overlap.
        /// </summary>
        public bool IsSwimming
        {
            get { return LevelMechanicControl.CurrentEffectType == LevelAreaEffect.Water;}
        }

        public bool OnPodium
        {
            get { return _onPodium; }
        }

        /// <summary>
        /// Written from outside this class; ApplyRespawnTimePenalty reads both to slow the leader's
        /// respawn.
        /// </summary>
        public int LocalRacePosition { get; set; }
        public float NextPositionDistance { get; set; }


        /// <summary>
        /// Every change goes through SetNewState so the spine sees the same state. It starts as
        /// Active, so Alive is already true before StartGame, but CanInput also requires
        /// GameStarted.
        /// </summary>
        private PlayerState _currentState = PlayerState.Active;

        #region Server relevant network variables (These are sent from the server)
        /// <summary>
        /// ServerFinishTime above zero makes InGoal true and orders players in
        /// CalculateFinishingPosition; FinishGame fills it from the local clock in local test
        /// games.
        /// </summary>
        public FinishState FinishState;
        private long _serverFinishTime;

        public long ServerFinishTime
        {
            get { return _serverFinishTime; }
            set
            {
                _serverFinishTime = value;
            }
        }

        public int PowerupsAdded { get; set; }
        public int PowerupsUsed { get; set; }

        #endregion

        /// <summary>
        /// MainPlayer and IsBot both make IsLocalPlayer true, so bots simulate and send like the
        /// main player and get no ghost logic.
        /// </summary>
        public bool MainPlayer = false;
        public bool IsBot = false;
        public bool GameStarted = false;
        /// <summary>
        /// Set by StartGame and read by CurrentTimeMs, which stamps every outgoing message; before
        /// StartGame it holds default(DateTime), so elapsed times are very large.
        /// </summary>
        private DateTime _gameStartTime;
        /// <summary>
        /// Countdown to the next routine position message: GetSimpleUpdate resets it to
        /// _constantUpdateDelay and UpdateTimers clamps it to [0, 0.5], so routine updates go out
        /// at most about twice per second.
        /// </summary>
        private float _lastPositionUpdateTimer = 0f;
        public bool IsLocalPlayer
        {
            get { return MainPlayer || IsBot; }
        }
        /// <summary>
        /// True for a remote player that has no ghost, either because none was created or because
        /// DestroyGhost removed it; swim sounds are skipped for such players.
        /// </summary>
        public bool IsGhost
        {
            get { return _ghost == null && !IsLocalPlayer; }
        }

        public Vector3 Slope { get; set; }
        /// <summary>
        /// Seconds until Respawn may reactivate a dead player; Die, ArenaKill and Freeze set it,
        /// and UpdateDeathTimer counts it down to zero.
        /// </summary>
        private float _respawnTimer;
        private float _invulnerabilityTimer;
        private bool _invulnerable;
        /// <summary>
        /// Only filled in networked games; every send checks IsLocalPlayerNetwork first, and that
        /// needs IsNetworkGame, which Awake sets together with this field.
        /// </summary>
        private GameServerModule _gameServerModule;
        private Powerup _activeBuff = null;
        private RaycastHit2D _groundHit;

        /// <summary>
        /// Tuning for MoveTowardsGhostPosition: snap when the offset from the target is more than 4
        /// units horizontally or 1.2 vertically, aim 3 units to the right of the ghost, and scale
        /// the push by 1.
        /// </summary>
        private float HelpForceStrength = 1f;
        private float HelpYThreshold = 1.2f;
        private float HelpDistance = 4f;
        private float HelpXOffset = 3f;

        /// <summary>
        /// Recomputed by CalculateFinishingPosition; 1 is the place before any comparison.
        /// </summary>
        public int FinishingPosition = 1;
        private float _constantUpdateDelay = 0.5f;

        /// <summary>
        /// A leader more than 20 units from the next racer waits 1.5 times longer, for example 1.2
        /// s × 1.5 = 1.8 s.
        /// </summary>
        public float RespawnPenaltyDistance = 20f;
        public float RespawnPenaltyTimeMultiplier = 1.5f;

        /// <summary>
        /// Default respawn delay; killing level objects and powerup overrides replace it in Kill.
        /// </summary>
        public float RespawnTime { get { return 1.2f; } }
        /// <summary>
        /// Length of the protection Respawn grants, during which CanBeHit is false.
        /// </summary>
        private float InvulnerabilityTime = 2f;

        private float lastHeatmapTime = 0;

        #region Getter/Setter

        /// <summary>
        /// A buff whose IsDefensive is true turns hits into BLOCK messages and keeps debuffs out.
        /// </summary>
        public Powerup ActiveBuff
        {
            get { return _activeBuff; }
            set { _activeBuff = value; }
        }

        public List<Powerup> ActiveDeBuffs
        {
            get { return _activeDeBuffs; }
        }

        /// <summary>
        /// Taken modulo the player count to pick a target when a roulette powerup is created.
        /// </summary>
        public int Roulette { get; set; }

        public PowerupIndicator PowerupIndicator { get; set; }

        public RaycastHit2D GroundHit
        {
            // Sends REQUEST_GROUND to all abilities before returning the stored hit, so abilities
            // may set GroundHit during the read.
            get
            {
                AbilityRequest(EAbilityRequest.REQUEST_GROUND);
                return _groundHit;
            }
            set { _groundHit = value; }
        }

        public bool IsFloating { get; set; }
        public RaceBar Racebar { get; set; }

        #endregion

        /// <summary>
        /// How many incoming UPDATE_POSITION ghost messages to drop. SendPositionUpdate raises it
        /// for players that are not networked local ones, any accepted message resets it to zero,
        /// and while it is positive MoveTowardsGhostPosition does nothing.
        /// </summary>
        private int _ignorePositionUpdateCount = 0;

        public void SetTargetPlayerModelPosition(Vector3 position)
        {
            // Restarts the blend timer and records the model's current local position as the
            // starting point before storing the new target.
            TimeSinceSetTargetModelPosition = 0f;

            PrevTargetPlayerModelPosition = PlayerModel.localPosition;
            _targetPlayerModelPosition = position;
        }

        public Vector3 GetTargetPlayerModelPosition()
        {
            return _targetPlayerModelPosition;
        }

        /// <summary>
        /// Creates the ghost player prefab.
        /// </summary>
        /// <param name="parentTransform">Parent transform.</param>
        public void CreateGhost(Transform parentTransform)
        {
            // The prefab must carry an InterpolatedPlayer and a PolygonCollider2D. The ghost
            // starts at this player's position with no rotation and gets a back-reference, and
            // StartGame starts its GhostPlayer only if the ghost already exists.
            GameObject ghost = Instantiate(GhostPrefab) as GameObject;
            this._ghost = ghost.GetComponent<InterpolatedPlayer>();
            this._ghostCollider = ghost.GetComponent<PolygonCollider2D>();
            _ghost.transform.SetParent(parentTransform);
            _ghost.transform.position = transform.position;
            _ghost.transform.rotation = Quaternion.identity;
            _ghost.Player = this;
        }

        /// <summary>
        /// Updates the position of the ghost and adjusts the player update (velocity) either directly to the ghost position or using it as a conosle for the physics simulation
        /// </summary>
        public void UpdateGhostPosition(float x, float y, float vx, float vy, float deltaTime, EGhostMessageType type = EGhostMessageType.NORMAL)
        {
            // For example, after OnEnterSpeedPad on a remote player the count is 3: the next three
            // UPDATE_POSITION messages are dropped (3 → 2 → 1 → 0), NORMAL messages in between are
            // dropped without counting, and an ACTION message gets through and clears the count.
            if (type != EGhostMessageType.ACTION &&
               type != EGhostMessageType.PLAYER_FINISH &&
               _ignorePositionUpdateCount > 0)
            {
                if (type == EGhostMessageType.UPDATE_POSITION)
                {
                    _ignorePositionUpdateCount--;
                }
                return;
            }

            _ignorePositionUpdateCount = 0;
            // Until the player is in the goal, the reported velocity is written straight onto the
            // body while the position is left alone; the ghost carries the position and
            // MoveTowardsGhostPosition pulls the body toward it.
            if (!InGoal())
            {
                var correctedVelocity = Body.velocity;
                correctedVelocity.x = vx;
                correctedVelocity.y = vy;
                Body.velocity = correctedVelocity;
            }

            // The ghost receives both the position and the velocity and moves on its own.
            if (ShouldUpdateGhostLogic())
            {
                _ghost.UpdateGhostPosition(x, y, vx, vy, deltaTime);
            }
        }

        /// <summary>
        /// True once the server has given a finish time, or once GameController counts this player
        /// as in the goal.
        /// </summary>
        private bool InGoal()
        {
            return ServerFinishTime > 0 || GameController.IsInGoal(this);
        }

        /// <summary>
        /// Guard for every ghost access: only remote players whose ghost still exists qualify.
        /// </summary>
        private bool ShouldUpdateGhostLogic()
        {
            return !IsLocalPlayer && _ghost != null;
        }

        /// <summary>
        /// Hard correction: copies the ghost's position onto the transform and its velocity onto
        /// the body in the same frame.
        /// </summary>
        public void ForcePlayerToGhost()
        {
            if (ShouldUpdateGhostLogic())
            {
                var ghostTransform = _ghost.transform.position;
                var ghostVelocity = _ghost.GetVelocity();
                transform.position = ghostTransform;
                Body.velocity = ghostVelocity;
            }
        }

        /// <summary>
        /// Factor 0 keeps the current position and 1 lands on the ghost; Vector3.Slerp blends the
        /// two positions as vectors from the world origin, so points in between do not lie on a
        /// straight segment. The velocity is always copied in full.
        /// </summary>
        public void InterpolatePlayerToGhost(float factor)
        {
            if (ShouldUpdateGhostLogic())
            {
                var ghostTransform = _ghost.transform.position;
                var ghostVelocity = _ghost.GetVelocity();
                transform.position = Vector3.Slerp(transform.position, ghostTransform, factor);
                Body.velocity = ghostVelocity;
            }
        }

        /// <summary>
        /// Handles helping the local player back to the ghost position when too far away
        /// </summary>
        public void MoveTowardsGhostPosition()
        {
            // Pulling pauses while position updates are being skipped, and stops for local or
            // ghostless players and during a slam.
            if (_ignorePositionUpdateCount > 0)
            {
                return;
            }

            if (!ShouldUpdateGhostLogic())
            {
                return;
            }

            if (IsSlamming()) {
                return;
            }

            // The target sits 3 units right of the ghost. For a ghost at x = 10 and the player at
            // x = 9, delta.x is 1 + 3 = 4, which is not above 4, so there is no snap; with the
            // player at x = 8, delta.x is 5 and the player snaps.
            var deltaPosition = _ghost.transform.position - transform.position + Vector3.right * HelpXOffset;

            //Stop helping when ghost finished.
            if (InGoal())
            {
                //Snap when finished
                if (ServerFinishTime > 0)//ghost finishes, but player not finished
                {
                    // Once the server reports a finish, the player is snapped onto the ghost
                    // unless GameController already has it in the goal, and then the ghost is
                    // destroyed, which ends all further ghost logic for this player.
                    if (!GameController.IsInGoal(this))
                    {
                        ForcePlayerToGhost();
                    }
                    DestroyGhost();
                }
                return;
            }
            else
                if (Mathf.Abs(deltaPosition.x) > HelpDistance)
                {
                    //Snap if exceeding the distance
                    ForcePlayerToGhost();
                }
                else
                    if (Mathf.Abs(deltaPosition.y) > HelpYThreshold)
                    {
                        //Snap if exceeding the distance
                        ForcePlayerToGhost();
                    }
                    else
                    {
                        // The pull grows with distance and with the horizontal offset. For delta
                        // (2, 0): distance 2, direction (1, 0), x = 1 × (2 + (2 + 2) × 1) = 6, so
                        // the force is (6, 0). It is applied only while velocity.x is below
                        // GetGhostMaxSpeed, which is 0 when no ability reports a cap.
                        var distanceForce = deltaPosition.magnitude;
                        var directionForce = deltaPosition.normalized;
                        directionForce.x = deltaPosition.normalized.x * (distanceForce + (deltaPosition.x + HelpDistance / 2f) * HelpForceStrength);
                        directionForce.y = (deltaPosition.normalized.y * distanceForce) * HelpForceStrength;

                        if (Body.velocity.x < GetGhostMaxSpeed())
                            Body.AddForce(directionForce);
                    }
        }

        /// <summary>
        /// The first ability, in list order, that reports a non-negative cap decides; without one
        /// the result is 0.
        /// </summary>
        private float GetGhostMaxSpeed()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].GetGhostMaxSpeed() >= 0)
                {
                    return _myAbilities[i].GetGhostMaxSpeed();
                }
            }
            return 0;
        }

        void Update()
        {
            // Update order: the periodic position send, then respawn or the end of invulnerability
            // (a dead player is not checked for invulnerability), then the ghost pull. Timers and
            // the freeze countdown run even before the game starts.
            if (GameStarted)
            {
                SendPositionUpdate();
                if (_currentState == PlayerState.Dead)
                {
                    Respawn();
                }
                else if (_invulnerable)
                {
                    InvulnerableOver();
                }
                MoveTowardsGhostPosition();
            }
            UpdateTimers();
            UpdateFrozen();
        }

        private void UpdateTimers()
        {
            UpdateDeathTimer();
            // The clamp keeps the send timer between 0 and the 0.5 s delay, so it never goes
            // negative while waiting.
            _lastPositionUpdateTimer = Mathf.Clamp(_lastPositionUpdateTimer - Time.deltaTime, 0f, _constantUpdateDelay);
            TimeSinceSetTargetModelPosition += Time.deltaTime;
        }

        public bool CanJump()
        {
            // Every ability must allow the jump; with no abilities the answer is true.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (!_myAbilities[i].CanJump())
                {
                    return false;
                }
            }
            return true;
        }

        public void AbilityRequest(EAbilityRequest request, float f = 0f)
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].Request(request, f);
            }
        }

        /// <summary>
        /// One ability allowing it is enough; with no abilities the answer is false.
        /// </summary>
        public bool CanSlam()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].CanSlam())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like CanJump: any ability refusing blocks the roll, and an empty list allows it.
        /// </summary>
        public bool CanRoll()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (!_myAbilities[i].CanRoll())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Like CanSlam: one ability allowing it is enough.
        /// </summary>
        public bool CanAccelerate()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].CanAccelerate())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every ability receives the attachment; which of them acts on it is left to each ability.
        /// </summary>
        public void AddAttachment(string location, string attachment, Powerup p)
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].AddAttachment(location, attachment, p);
            }
        }

        public void RemoveAttachment(string location, Powerup p)
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].RemoveAttachment(location, p);
            }
        }

        /// <summary>
        /// The leading player respawns slower when far ahead of the next player
        /// </summary>
        private float ApplyRespawnTimePenalty(float time)
        {
            // Only first place is penalised, and Abs ignores the sign of the distance. For
            // example, a leader 25 units ahead with a base time of 1.2 s gets 1.8 s, while one 15
            // units ahead keeps 1.2 s.
            if (LocalRacePosition == 1 && Mathf.Abs(NextPositionDistance) > RespawnPenaltyDistance)
            {
                time *= RespawnPenaltyTimeMultiplier;
            }
            return time;
        }

        public float GetHeight()
        {
            // 1 counts as the normal height; the first ability reporting anything else, for
            // example 0.5, decides the result.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (!Mathf.Approximately(_myAbilities[i].GetHeight(), 1f))
                {
                    return _myAbilities[i].GetHeight();
                }
            }
            return 1f;
        }

        private void UpdateDeathTimer()
        {
            // Both timers stop at zero. ArenaKill's 1e9 s timer counts down too but in practice
            // never runs out, so Respawn only revives such a player through the finished-player
            // shortcut.
            if (_respawnTimer > 0f)
            {
                _respawnTimer = Mathf.Max(_respawnTimer - Time.deltaTime, 0f);
            }
            if (_invulnerabilityTimer > 0f)
            {
                _invulnerabilityTimer = Mathf.Max(_invulnerabilityTimer - Time.deltaTime, 0f);
            }
        }

        public void SetPlayerData(string playerId, string playername, int playerIdentity, string clanName, string clanId, List<int> clanEmblem, int icon, int level, int league, int prestige, List<int> powerUps)
        {
            PlayerId = playerId;
            // The friend flag is looked up once from the stored friends state; the other fields
            // are assigned as given.
            IsFriend = Storage.Instance.FriendsState.GetFriendForId(playerId, true) != null;
            PlayerName = playername;
            PlayerIdentity = playerIdentity;
            ClanName = clanName;
            ClanId = clanId;
            ClanEmblem = clanEmblem;
            Level = level;
            League = league;
            Prestige = prestige;
            PowerUps = powerUps;
            Icon = icon;
        }

        public void SetPlayerOutfit(Outfit outfit)
        {
            // Goes through the lazy Spine property, so the spine is created on first use.
            Spine.SetOutfit(outfit);
        }

        public Outfit GetPlayerOutfit()
        {
            return Spine.GetOutfit();
        }

        private bool CanInput()
        {
            // Gates only Up, Down and UsePowerup; remote actions and collision or water events
            // bypass it.
            return Alive && GameStarted && !Frozen;
        }

        /// <summary>
        /// Forwards the input to each ability once CanInput allows it.
        /// </summary>
        public void Up()
        {
            if (CanInput())
            {
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].Up();
                }
            }
        }

        /// <summary>
        /// Notifies each ability of a jump, with no CanInput check.
        /// </summary>
        public void OnJump()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnJump();
            }
        }

        public void SlamRemote()
        {
            // A remote slam first snaps to the ghost so the slam starts where the sender was;
            // remote jumps and rolls are forwarded without a snap.
            ForcePlayerToGhost();
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].SlamRemote();
            }
        }

        public void StopSlam()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].StopSlam();
            }
        }

        public void JumpRemote()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].JumpRemote();
            }
        }

        public void RollRemote()
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].RollRemote();
            }
        }

        /// <summary>
        /// Forwards the input to each ability once CanInput allows it, like Up.
        /// </summary>
        public void Down()
        {
            if (CanInput())
            {
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].Down();
                }
            }
        }

        public bool AddPowerup()
        {
            // Stops at the first ability that accepts a powerup from PowerUps; InitAbilities calls
            // it outside Arena and Onboarding modes.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].AddPowerup(PowerUps))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsSpecialKillTextPU(int id)
        {
            // These three ids get the hit-many text when used, and Hit keeps them out of the
            // per-victim kill text.
            return id == 10006 || id == 10018 || id == 10014;
        }

        public void UsePowerup()
        {
            if (CanInput())
            {
                // Uses whatever id is in the inventory, with identity -1 and no target list for a
                // local use; the text call is skipped when no GameController instance exists.
                if (IsSpecialKillTextPU(PowerupInventory) && GameController.Instance)
                {
                    GameController.Instance.CreateHitManyText(PlayerIdentity, PowerupInventory);
                }
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    if (_myAbilities[i])
                    {
                        _myAbilities[i].UsePowerup(PowerupInventory, -1, false, null);
                    }
                }
            }
        }

        public void UsePowerupRemote(int powerUpId, int powerUpIdentity, List<int> targets)
        {
            // Same text rule as the local path, but this call uses GameController.Instance without
            // checking it; the sender's identity and targets are passed to the abilities.
            if (IsSpecialKillTextPU(powerUpId))
            {
                GameController.Instance.CreateHitManyText(PlayerIdentity, powerUpId);
            }
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].UsePowerup(powerUpId, powerUpIdentity, false, targets);
            }
        }

        public void OnDeployRemote(int powerUpId, int powerUpIdentity, Position pos)
        {
            bool deployed = false;
            // The deploy applies only to an instance owned by this player whose IDENTIFIER
            // matches. An active one activates at pos now; an inactive one stores the position and
            // a flag to activate later. Any other case is only logged.
            Powerup powerup = Powerup.GetInstatiatedPowerup(powerUpId, powerUpIdentity);
            if (powerup && powerup.Owner == this && powerup.IDENTIFIER == powerUpIdentity)
            {
                deployed = true;
                if (powerup.Active)
                {
                    powerup.OnDelayedActivate(pos);
                }
                else
                {
                    powerup.FlagRemoteActivatePosition = pos;
                    powerup.FlagRemoteActivate = true;
                }
            }

            if (!deployed)
            {
                if (powerup)
                {
                    Debug.LogError("OnDeployRemote FAIL 2 " + powerUpId);
                }
                else
                {
                    Debug.LogError("OnDeployRemote FAIL 3 " + powerUpId + " p is null");
                }
            }
        }

        public bool IsShrunk()
        {
            // True as soon as one ability reports shrinking; GetCurrentPosition uses this to lift
            // the reported powerup position.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].IsShrunk())
                {
                    return true;
                }
            }
            return false;
        }

        public void OnPlayerKilled()
        {
            // Every pooled powerup hears about the death first, with empty pool entries skipped,
            // and then each ability does.
            for (int i = 0; i < Powerup.Pool.Count; i++)
            {
                Powerup powerup = Powerup.Pool[i];
                if (powerup)
                {
                    powerup.OnPlayerKilled(this);
                }
            }
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnPlayerKilled();
            }
        }

        public void Stop(float duration = 0f, bool hold = false, bool dontstop = false)
        {
            // Die passes the respawn time with hold set, and Freeze passes its duration with
            // dontstop set.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].Stop(duration, hold, dontstop);
            }
        }

        public void OnCollisionStay2D(Collision2D collision)
        {
            // Collision-stay events only reach abilities after StartGame, while trigger enter and
            // exit events are always forwarded.
            if (GameStarted)
            {
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].OnCollisionStay2D(collision);
                }
            }
        }

        public void OnEnterCannon()
        {
            // Entering a cannon ends a slam. The position update that follows is still limited by
            // the periodic timer, and for non-networked copies it leaves the skip count unchanged.
            if (IsSlamming())
            {
                StopSlam();
            }
            GameplaySound.PlaySound(this, GameplaySound.ESound.CANNON);
            SendPositionUpdate();
        }

        public void OnEnterJumpPad()
        {
            // Entering a jump pad also ends a slam and plays its sound, with no position message.
            if (IsSlamming())
            {
                StopSlam();
            }
            GameplaySound.PlaySound(this, GameplaySound.ESound.JUMPPAD);
        }

        public void OnEnterSpeedPad()
        {
            // A networked local player sends a position update at once. For other copies the next
            // three incoming position updates are skipped, and the ghost pull pauses until they
            // have arrived.
            SendPositionUpdate(3);
            if (IsSlamming())
            {
                StopSlam();
            }
            GameplaySound.PlaySound(this, GameplaySound.ESound.SPEEDPAD);
        }

        public void OnEnterSwim()
        {
            // Abilities hear about the swim first; the sound is skipped for ghostless remote
            // players.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnEnterSwim();
            }
            if (!IsGhost)
            {
                // The main player, or any player while the main player is also swimming, gets the
                // enter sound, and the others get the exit sound. GameController.MainPlayer must
                // exist whenever this runs for a player that is not the main one.
                if (MainPlayer || GameController.MainPlayer.IsSwimming)
                {
                    GameplaySound.PlaySound(this, GameplaySound.ESound.WATER, _playerSounds.WaterEnter);
                }
                else
                {
                    GameplaySound.PlaySound(this, GameplaySound.ESound.WATER, _playerSounds.WaterExit);
                }
            }
        }

        public void OnExitSwim()
        {
            // Abilities are told first, then the exit sound plays unless this is a ghostless
            // remote player.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnExitSwim();
            }
            if (!IsGhost)
            {
                GameplaySound.PlaySound(this, GameplaySound.ESound.WATER, _playerSounds.WaterExit);
            }
        }

        public void Hit(int powerupType, int powerupID, int powerupOwner, bool remote)
        {
            // Powerup hits look up the owner by index and the instance by type and id; a missing
            // instance returns before the abilities are told.
            if (!KillingLevelObject.IsKillingLevelObject(powerupType))
            {
                Player owner = GameController.Players[powerupOwner];
                Powerup powerup = Powerup.GetInstatiatedPowerup(powerupType, powerupID);
                if (powerup == null)
                {
                    return;
                }
                if (remote)
                {
                    powerup.OnRemoteHit(owner, this);
                }
                else
                {
                    powerup.OnHitLocal(owner, this);
                }
                // Buffs, the hit-many ids and type 10011 produce no kill text.
                if (powerup.PowerupType != Powerup.EPowerupType.BUFF && !IsSpecialKillTextPU(powerupType) && powerupType != 10011)
                {
                    GameController.Instance.CreateKillText(this, powerupOwner, powerupType);
                }
            }

            // A defensive buff keeps the hit from the abilities, even though the powerup callbacks
            // above have already run.
            if (!ActiveBuff || !ActiveBuff.IsDefensive)
            {
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].Hit(powerupType, powerupID, powerupOwner, remote);
                }
            }
        }

        private void PlaySpineDeathAnimation(SpineAnimationHandler.DeathAnimationState state)
        {
            // Thin wrapper so death, invulnerability and alive animations all go through the
            // spine.
            Spine.SetDeathAnimation(state);
        }

        private void HideMainPlayerIndicator()
        {
            // Each ability hides its own indicator; this runs on finishing and on arena
            // elimination.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].HideIndicator();
            }
        }

        public void ArenaKill()
        {
            // Arena elimination does not go through Die: the abilities' Kill and the pool-wide
            // OnPlayerKilled are not called, physics is switched off, and the huge respawn timer
            // keeps the player dead.
            SetNewState(PlayerState.Dead);
            Spine.SetDeathAnimation(SpineAnimationHandler.DeathAnimationState.ARENAELIMINATION);
            PlayTrail(false);
            if (Body)
            {
                Body.simulated = false;
            }
            // 1e9 seconds never elapses in practice, so Update's Respawn never revives the player
            // unless IsFinished zeroes the timer.
            _respawnTimer = 1e9f;
            HideMainPlayerIndicator();
            Spine.PlayArenaDeath(this);
            if (ActiveBuff)
            {
                ActiveBuff.ActiveBuffPlayerKilled();
            }
        }

        public void Kill(int itemID, int powerupIdentifier, int powerupOwner, bool remote)
        {
            // Starts from the default 1.2 s, and the killing object or the powerup may replace it
            // before Die applies the leader penalty.
            float respawnTime = RespawnTime;
            if (KillingLevelObject.IsKillingLevelObject(itemID))
            {
                // A remote kill snaps to the ghost first so the death happens where the sender saw
                // it.
                if (remote && ShouldUpdateGhostLogic())
                {
                    ForcePlayerToGhost();
                }
                // Looked up by powerupIdentifier; when found, its own respawn time applies, kill
                // text is skipped in Onboarding, and the object is told it killed someone.
                KillingLevelObject killingObject = KillingLevelObject.GetKillingLevelObject(powerupIdentifier);
                if (killingObject)
                {
                    respawnTime = killingObject.Repawntime;
                    if (GameController.Instance && GameController.GameMode != GameMode.Onboarding)
                    {
                        GameController.Instance.CreateKilledByLevelText(this, killingObject.ObjectType);
                    }
                    killingObject.OnPlayerKilledBy(PlayerHitMessage.HitType.LETHAL);
                }
            }
            else
            {
                Player owner = GameController.Players[powerupOwner];
                Powerup powerup = Powerup.GetInstatiatedPowerup(itemID, powerupIdentifier);
                if (remote)
                {
                    if (ShouldUpdateGhostLogic())
                    {
                        ForcePlayerToGhost();
                    }
                    if (powerup)
                    {
                        powerup.OnRemoteKill(owner, this);
                    }
                }
                else if (powerup)
                {
                    powerup.OnLocalKill(owner, this);
                }

                if (powerup)
                {
                    // The powerup gets to override the default respawn time.
                    respawnTime = powerup.GetRespawnTimeOverride(RespawnTime);
                }
                if (GameController.Instance && GameController.GameMode != GameMode.Onboarding)
                {
                    GameController.Instance.CreateKillText(this, powerupOwner, itemID);
                }
                // Self-kills do not count toward the owner's kills.
                if (owner && powerupOwner != PlayerIdentity)
                {
                    owner.Kills++;
                }
                CoolMoments.Get().OnPlayerKilled(powerupOwner, this);
            }
            // Every path, level object or powerup, ends in Die with the chosen respawn time.
            Die(itemID, powerupIdentifier, powerupOwner, respawnTime, remote);
        }

        private void Die(int powerupType, int powerupID, int powerupOwner, float respawnTime, bool remote)
        {
            // Order matters: the buff and the abilities react while the state is still the old
            // one, then the state becomes Dead and the body stops.
            if (ActiveBuff)
            {
                ActiveBuff.ActiveBuffPlayerKilled();
            }
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].Kill(powerupType, powerupID, powerupOwner, remote);
            }
            OnPlayerKilled();
            SetNewState(PlayerState.Dead);
            PlayTrail(false);
            var stopVelocity = Body.velocity;
            stopVelocity.x = 0f;
            stopVelocity.y = 0f;
            // Goes through the Velocity property so a remote player's ghost stops too.
            Velocity = stopVelocity;
            // For example, a leader more than 20 units ahead killed with the default time waits
            // 1.8 s, and Stop holds the player for that same time.
            _respawnTimer = ApplyRespawnTimePenalty(respawnTime);
            Stop(_respawnTimer, true, false);
        }

        public void OnHitRemote(int powerupType, int powerupIdentity, int powerupOwner, PlayerHitMessage.HitType hitType)
        {
            // Remote hits are applied without CanBeHit, since the sender already decided the
            // outcome; BLOCK only tells the buff and, for a powerup, the deflected instance.
            if (hitType == PlayerHitMessage.HitType.BLOCK)
            {
                if (ActiveBuff)
                {
                    ActiveBuff.OnBuffHit(powerupType, powerupOwner);
                    if (!KillingLevelObject.IsKillingLevelObject(powerupType))
                    {
                        Powerup powerup = Powerup.GetInstatiatedPowerup(powerupType, powerupIdentity);
                        if (powerup)
                        {
                            powerup.OnBuffDeflect();
                        }
                    }
                }
            }
            else if (hitType == PlayerHitMessage.HitType.LETHAL)
            {
                Kill(powerupType, powerupIdentity, powerupOwner, true);
            }
            else if (hitType == PlayerHitMessage.HitType.NON_LETHAL)
            {
                Hit(powerupType, powerupIdentity, powerupOwner, true);
            }

            // Abilities are told about every remote hit type, BLOCK included.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnPowerupUsedOn(powerupType, powerupIdentity, powerupOwner, this);
            }
        }

        public bool CanBeHit()
        {
            // Frozen, invulnerable, not Active (dead or finishing) or finished players cannot be
            // hit.
            if (Frozen)
            {
                return false;
            }
            if (_invulnerable)
            {
                return false;
            }
            if (!Alive)
            {
                return false;
            }
            if (IsFinished)
            {
                return false;
            }
            return true;
        }

        public void PlayTrail(bool b)
        {
            // Finished players never show a trail, whatever the caller asks.
            if (IsFinished)
            {
                b = false;
            }
            Spine.PlayTrail(b);
        }

        private void Respawn()
        {
            // In the first onboarding level (Movement state) a dead player is never revived here.
            if (IsFirstOnboardingLevel())
            {
                return;
            }
            // A finished player skips the remaining wait.
            if (IsFinished)
            {
                _respawnTimer = 0f;
            }
            if (_respawnTimer <= 0f)
            {
                // Revival grants 2 s of invulnerability, then tells the abilities, the buff and
                // every pooled powerup.
                _invulnerabilityTimer = InvulnerabilityTime;
                _invulnerable = true;
                SetNewState(PlayerState.Active);
                PlayTrail(true);
                PlaySpineDeathAnimation(SpineAnimationHandler.DeathAnimationState.INVULNERABLE);
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].OnRespawn();
                }
                if (ActiveBuff)
                {
                    ActiveBuff.PlayerRespawn();
                }
                for (int i = 0; i < Powerup.Pool.Count; i++)
                {
                    Powerup.Pool[i].OnRespawn(this);
                }
            }
        }

        private void InvulnerableOver()
        {
            // Runs each frame while invulnerable and switches the spine back to the alive
            // animation once the timer has reached zero.
            if (_invulnerabilityTimer <= 0f)
            {
                _invulnerable = false;
                PlaySpineDeathAnimation(SpineAnimationHandler.DeathAnimationState.ALIVE);
            }
        }

        public void OnHitLocal(int powerupType, int powerupIdentifier, int ownerId, PlayerHitMessage.HitType powerupHitType)
        {
            // With a defensive buff the hit is reported as BLOCK along with the buff's id;
            // otherwise it is applied only when CanBeHit allows it.
            if (ActiveBuff && ActiveBuff.IsDefensive)
            {
                // The BLOCK message carries the buff's ITEMID as blockedByPowerUpType. When
                // CanBeHit is false nothing is applied and nothing is sent.
                ActiveBuff.OnBuffHit(powerupType, ownerId);
                if (!KillingLevelObject.IsKillingLevelObject(powerupType))
                {
                    Powerup powerup = Powerup.GetInstatiatedPowerup(powerupType, powerupIdentifier);
                    if (powerup)
                    {
                        powerup.OnBuffDeflect();
                    }
                }
                SendPlayerHitMessage(powerupType, powerupIdentifier, ownerId, PlayerHitMessage.HitType.BLOCK, ActiveBuff.ITEMID);
            }
            else if (CanBeHit())
            {
                if (powerupHitType == PlayerHitMessage.HitType.LETHAL)
                {
                    Kill(powerupType, powerupIdentifier, ownerId, false);
                }
                else
                {
                    Hit(powerupType, powerupIdentifier, ownerId, false);
                }
                // The message goes out after the local effect and repeats the original hit type,
                // with no blocker.
                SendPlayerHitMessage(powerupType, powerupIdentifier, ownerId, powerupHitType, -1);
            }
        }

        public bool OnHitLocal(Powerup powerup, PlayerHitMessage.HitType hittype, int owner = -1)
        {
            // The owner defaults to powerup.Owner, which is read before the local check, so Owner
            // must be set whenever owner is -1.
            if (owner == -1)
            {
                owner = powerup.Owner.PlayerIdentity;
            }
            // Only main or bot players apply locally detected hits; remote copies wait for
            // OnHitRemote.
            if (!IsLocalPlayer)
            {
                return false;
            }
            OnHitLocal(powerup.ITEMID, powerup.IDENTIFIER, owner, hittype);
            // Abilities are told even when the hit was blocked or ignored by CanBeHit.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnPowerupUsedOn(powerup.ITEMID, powerup.IDENTIFIER, owner, this);
            }
            return true;
        }

        public void OnPowerupEvent_Create(Position pos, Powerup powerup)
        {
            if (powerup.Roulette > 0f)
            {
                // For example, Roulette 6 with 4 players targets index 2.
                int target = Roulette % GameController.Players.Count;
                SendCreatePowerupMessage(pos, powerup.ITEMID, powerup.IDENTIFIER, target);
            }
            else if (powerup.SendKillTarget)
            {
                SendCreatePowerupMessage(pos, powerup.ITEMID, powerup.IDENTIFIER, powerup.KillTargetIndex);
                // Cleared so the kill target is sent with this one creation only.
                powerup.SendKillTarget = false;
            }
            else
            {
                SendCreatePowerupMessage(pos, powerup.ITEMID, powerup.IDENTIFIER);
            }

            if (MainPlayer)
            {
                // Only the main player's powerup creation triggers a short generic moment.
                CoolMoments.Get().AddNextFrame(0.01f, MomentType.Generic, 0.1f);
            }
        }

        public void OnPowerupEvent_Deploy(Position pos, Powerup powerup)
        {
            // Sends the deploy event; the send is skipped for players that are not networked local
            // ones.
            SendDeployPowerupMessage(pos, powerup.ITEMID, powerup.IDENTIFIER);
        }

        public bool StartedSlamming()
        {
            // True when any ability reports a slam has just started.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].StartedSlamming())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSlamming(bool stickyCheck = false)
        {
            // True as soon as any ability reports slamming; stickyCheck is passed through
            // unchanged.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].IsSlamming(stickyCheck))
                {
                    return true;
                }
            }
            return false;
        }

        public float RollingTime()
        {
            // The first ability with a positive rolling time decides; otherwise 0.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                if (_myAbilities[i].RollingTime() > 0f)
                {
                    return _myAbilities[i].RollingTime();
                }
            }
            return 0f;
        }

        public void OnGround(bool landed, Vector3 normal)
        {
            // Abilities react to landing before the spine does.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnGround(landed, normal);
            }
            Spine.OnGround(landed, normal);
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            // Trigger enter events are forwarded with no GameStarted check.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnTriggerEnter2D(collider);
            }
        }

        public void OnTriggerExit2D(Collider2D collider)
        {
            // Trigger exit events are forwarded with no GameStarted check.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnTriggerExit2D(collider);
            }
        }

        public void OnCollisionEnter2D(Collision2D collision)
        {
            // Collisions before the start are ignored; afterwards the abilities and then the buff
            // see them.
            if (GameStarted)
            {
                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].OnCollisionEnter2D(collision);
                }
                if (ActiveBuff)
                {
                    ActiveBuff.PlayerOnCollisionEnter2D(collision);
                }
            }
        }

        void Start()
        {
            // Start runs after Awake, so the abilities exist only from here on, and calls that
            // happen earlier reach none of them.
            Spine.PlayIdle();
            PlayTrail(false);
            InitAbilities();
        }

        /// <summary>
        /// Send request to start the game on the player that deals with music and animations and the update method.
        /// Later they have to be started at the same time. We need to wait for a message of our gameserver to inform
        /// us that the other players are ready to start at the same time.
        /// </summary>
        public void StartGame()
        {
            // Enables Update's per-frame logic and CanInput, and fixes the zero point that every
            // message timestamp is measured from.
            GameStarted = true;
            _gameStartTime = DateTime.UtcNow;

            Spine.StartGame();

            if (ShouldUpdateGhostLogic())
            {
                _ghost.GhostPlayer.StartGame();
            }

            PlayTrail(true);
        }

        public void SetNewState(PlayerState newState)
        {
            // Every state change in this class goes through here, so the spine always sees the
            // same state as the player.
            _currentState = newState;
            Spine.CurrentPlayerState = _currentState;
        }

        public static bool IsFirstOnboardingLevel()
        {
            // The first onboarding level is the one whose onboarding state is Movement; no
            // onboarding state counts as false.
            return Storage.Instance.OnboardingState != null && Storage.Instance.OnboardingState.GetCurrentOnboardingState() == OnboardingState.Movement;
        }

        void DestroyGhost()
        {
            // After this ShouldUpdateGhostLogic is false and IsGhost becomes true for remote
            // players.
            if (_ghost)
            {
                Destroy(_ghost.gameObject);
                _ghost = null;
            }
        }

        public void FinishGame(FinishState finishState = FinishState.Finished)
        {
            // Finishing runs once; the IsFinished setter hides the indicator and moves the state
            // to Finished.
            if (IsFinished)
            {
                return;
            }

            IsFinished = true;
            FinishState = finishState;

            if (finishState == FinishState.Finished && _currentState == PlayerState.Dead)
            {
                Respawn();
            }

            // A remote player gets one last pull, which may snap it and destroy the ghost when a
            // server finish time exists; if the ghost survives, its GhostPlayer finishes too.
            if (ShouldUpdateGhostLogic())
            {
                MoveTowardsGhostPosition();
                if (_ghost)
                {
                    _ghost.GhostPlayer.FinishGame(FinishState.Finished);
                }
            }

            // Pooled powerups and then abilities learn about the finish before the spine plays its
            // goal state.
            for (int i = 0; i < Powerup.Pool.Count; i++)
            {
                Powerup.Pool[i].OnRaceFinished(this);
            }

            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnRaceFinished();
            }

            Spine.InGoal(this);

            if (GameController.Instance != null && GameController.Instance.IsLocalTestGame)
            {
                Loggers.Player.Warn("Is local test game. Set finishing time based on local time.");

                // Without a server, the finish time comes from this player's own clock since
                // StartGame.
                ServerFinishTime = CurrentTimeMs;
            }
        }

        /// <summary>
        /// Called by GameController at finish line (gateway)
        /// </summary>
        public void OnSetPodium(Podium podium, int place)
        {
            // The body is moved to its podium slot and simulation is switched off, also on the
            // ghost; an active buff is flagged to deactivate.
            transform.position = podium.GetPodiumPosition(place);
            Simulated = false;
            if (ActiveBuff)
            {
                ActiveBuff.FlagDeactivate = true;
            }
            Spine.PlayPodium();
            PlayTrail(false);

            _onPodium = true;
        }

        public long CurrentTimeMs
        {
            get
            {
                // Wall-clock milliseconds since StartGame, based on DateTime.UtcNow rather than
                // Unity's scaled time.
                return (long)(DateTime.UtcNow - _gameStartTime).TotalMilliseconds;
            }
        }

        private void InitAbilities()
        {
            // Each template is cloned, owned by this player, placed here and parented, so the
            // abilities move with the player.
            for (int i = 0; i < MyAbilities.Count; ++i)
            {
                PlayerAbility instAbility = Instantiate(MyAbilities[i]).GetComponent<PlayerAbility>();
                instAbility.Owner = this;
                instAbility.transform.position = transform.position;
                instAbility.transform.SetParent(transform);
                _myAbilities.Add(instAbility);
            }

            // Arena and Onboarding modes start without a powerup.
            if(GameController.GameMode != GameMode.Arena && GameController.GameMode != GameMode.Onboarding)
                AddPowerup();
        }

        public void Freeze(float duration, bool holdfirm = false)
        {
            // The respawn timer gets the same duration. Update lowers it before UpdateFrozen runs,
            // so when the freeze ends Respawn finds it at zero, for example both reach 0 after 1.5
            // s, and grants the usual invulnerability.
            _frozen = duration;
            _respawnTimer = duration;
            Spine.FreezeAnimations(duration);
            Stop(duration, holdfirm, true);
        }

        public bool Frozen
        {
            // True while freeze time remains; a frozen player cannot take input or be hit.
            get { return _frozen > 0.0f; }
        }

        private void UpdateFrozen()
        {
            // Counts the freeze down and revives the player through Respawn in the frame it runs
            // out.
            if (_frozen > 0.0f)
            {
                _frozen -= Time.deltaTime;
                if (_frozen <= 0.0f)
                {
                    Respawn();
                }
            }
        }

        public void OnPowerupForceDirectional(Vector3 force, bool remote)
        {
            // A networked local player sends its position at once; other copies skip the next two
            // incoming position updates.
            SendPositionUpdate(2);
        }
        
        public void CalculateFinishingPosition()
        {
            // Eliminated and finished players keep their place; only the others are recalculated.
            if (FinishState == FinishState.Eliminated || FinishState == FinishState.Finished)
            {
                //if player got eliminated or finished, calculating the finishing place is not needed, it is done already
                return;
            }

            FinishingPosition = 1;
            for (int i = 0; i < GameController.Players.Count; i++)
            {
                Player player = GameController.Players[i];
                if (player == this || !player.IsFinished)
                    continue;

                // The position rises by one for each other finished player with an earlier server
                // finish time, or for every finished player while this one has no finish time yet;
                // equal times share a place.
                if ((ServerFinishTime <= 0 || ServerFinishTime > player.ServerFinishTime) && player.IsFinished)
                {
                    // For example, an unfinished player (time 0) with two finished rivals gets 3,
                    // and a player with time 5000 against rivals at 4000 and 6000 gets 2.
                    FinishingPosition++;
                }
            }
        }

        /// <summary>
        /// Used to consistently create position entities in the gameserver messages
        /// </summary>
        /// <returns>The position.</returns>
        private Position GetPosition()
        {
            // Reads the physics body rather than the transform, with its current velocity.
            var position = new Position()
            {
                x = Body.position.x,
                y = Body.position.y,
                vx = Body.velocity.x,
                vy = Body.velocity.y,
            };
            return position;
        }

        /// <summary>
        /// Used to consistently create simple update entities in the gameserver messages 
        /// </summary>
        /// <returns>The position.</returns>
        private SimpleUpdate GetSimpleUpdate()
        {
            // Also restarts the periodic timer, so any action message postpones the next routine
            // position update by 0.5 s.
            var update = new SimpleUpdate();
            update.senderIdentity = PlayerIdentity;
            update.pos = GetPosition();
            update.timestamp = CurrentTimeMs;
            _lastPositionUpdateTimer = _constantUpdateDelay;
            return update;
        }

        /// <summary>
        /// Checks if this is a remote player in a gameserver game.
        /// The position update is either send continously or when necessary (same for simple updates, force update and more)
        /// </summary>
        /// <returns><c>true</c> if is remote player; otherwise, <c>false</c>.</returns>
        public bool IsLocalPlayerNetworkActive()
        {
            // Relies on PlayerState's numeric order: states declared before Finished count as
            // active.
            if (IsLocalPlayerNetwork() && (int)_currentState < (int)PlayerState.Finished)
            {
                return true;
            }
            return false;
        }

        public bool IsLocalPlayerNetwork()
        {
            return IsLocalPlayer && GameController.IsNetworkGame;
        }

        /// <summary>
        /// Check if a unpdate message should be send and sends it when needed.
        /// </summary>
        private void SendPositionUpdate(int ignoreNumPositionUpdates = 0)
        {
            // A networked local player sends when forced or when the timer has run out while not
            // finished; a forced send ignores the finish check.
            if (IsLocalPlayerNetwork())
            {
                if (ignoreNumPositionUpdates > 0 || (_lastPositionUpdateTimer <= 0f && (int)_currentState < (int)PlayerState.Finished))
                {
                    //Send update
                    var message = new GameServerMessage();
                    message.type = MessageType.UPDATE_POSITION;
                    message.simpleUpdate = GetSimpleUpdate();
                    _gameServerModule.Send(message);
                }
            }
            else
            {
                // Any other player, including local players in offline games, raises the skip
                // count: with 1 pending and 3 asked, 3 remain, and asking 0 leaves it unchanged.
                _ignorePositionUpdateCount = Math.Max(ignoreNumPositionUpdates, _ignorePositionUpdateCount);
            }
        }

        private void OnDrawGizmos()
        {
        }

        /// <summary>
        /// Besides position updates we also inform about player actions using discrete messages, important for fixing delay weirdness for the ghost
        /// </summary>
        public void SendJumpMessage()
        {
            // Jump, slam and roll messages are sent only while active and carry the same position
            // and timestamp update.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.JUMP;
                message.simpleUpdate = GetSimpleUpdate();
                _gameServerModule.Send(message);
            }
        }

        public void DisconnectPlayer()
        {
            // Only an active networked local player can disconnect the module.
            if (IsLocalPlayerNetworkActive())
            {
                _gameServerModule.Disconnect();
            }
        }

        /// <summary>
        /// Besides position updates we also inform about player actions using discrete messages, important for fixing delay weirdness for the ghost
        /// </summary>
        public void SendSlamMessage()
        {
            // Sent only while active, with the same position and timestamp update as the jump
            // message.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.SLAM;
                message.simpleUpdate = GetSimpleUpdate();
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Besides position updates we also inform about player actions using discrete messages, important for fixing delay weirdness for the ghost
        /// </summary>
        public void SendRollMessage()
        {
            // Sent only while active, with the same position and timestamp update as the jump
            // message.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.ROLL;
                message.simpleUpdate = GetSimpleUpdate();
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// The player reached the goal and got finished.
        /// </summary>
        public void SendInGoalMessage()
        {
            // The finish message carries the body position and the local elapsed time.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.PLAYER_FINISH;
                message.finishMessage = new FinishMessage();
                message.finishMessage.senderIdentity = PlayerIdentity;
                message.finishMessage.pos = GetPosition();
                message.finishMessage.timestamp = CurrentTimeMs;
                _gameServerModule.Send(message);
            }

            // The applause plays for the main player even offline.
            if (MainPlayer)
            {
                PlayGoalApplause();
            }
        }

        public void PlayGoalApplause()
        {
            // Goes through GameplaySound with this player's own applause clip.
            GameplaySound.PlaySound(this, GameplaySound.ESound.GOAL_APPLAUSE, _playerSounds.GoalApplause);
        }

        /// <summary>
        /// Sends the arena checkpoint passed.
        /// </summary>
        public void SendArenaCheckpointPassed()
        {
            // Sent only while active, carrying the checkpoint count as it stands.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.PLAYER_PASSED_CHECKPOINT;
                message.checkpointPassedMessage = new CheckpointPassedMessage();
                message.checkpointPassedMessage.identity = PlayerIdentity;
                message.checkpointPassedMessage.checkpointPassed = ArenaCheckpointPassed;
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Player created my local gameserver and the hit should by handled by gameserver logic validation
        /// rather than from mesage for sure.
        /// </summary>
        public void SendPlayerHitMessage(int powerUpType, int powerupIdentifier, int powerupOwner, PlayerHitMessage.HitType hitType, int blockedByPowerUpType)
        {
            // Sent only while the local networked player is active, with the body position and the
            // elapsed time.
            if (IsLocalPlayerNetworkActive())
            {
                var message = new GameServerMessage();
                message.type = MessageType.PLAYER_HIT;
                message.playerHitMessage = new PlayerHitMessage();
                message.playerHitMessage.pos = GetPosition();
                message.playerHitMessage.senderIdentity = PlayerIdentity;
                message.playerHitMessage.timestamp = CurrentTimeMs;
                message.playerHitMessage.powerupType = powerUpType;
                message.playerHitMessage.powerupIdentity = powerupIdentifier;
                message.playerHitMessage.powerupOwnerIdentity = powerupOwner;
                message.playerHitMessage.hitType = hitType;
                // The blocker is set only for a positive type; the -1 from unblocked hits leaves
                // the field at its default.
                if (blockedByPowerUpType > 0)
                {
                    message.playerHitMessage.blockedByPowerUpType = blockedByPowerUpType;
                }
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Create powerup message given the player information
        /// </summary>
        private GameServerMessage CreateBasePowerUpMessage(Position puPos, int powerUpType, int powerupIdentifier)
        {
            // The caller sets the message type; this fills the shared powerup fields.
            var message = new GameServerMessage();
            message.powerupMessage = new PowerupMessage();
            message.powerupMessage.pos = puPos;
            message.powerupMessage.senderIdentity = PlayerIdentity;
            message.powerupMessage.timestamp = CurrentTimeMs;
            message.powerupMessage.powerupType = powerUpType;
            message.powerupMessage.powerupIdentity = powerupIdentifier;

            return message;
        }

        /// <summary>
        /// Create pickup powerup message given the player information
        /// </summary>
        private GameServerMessage CreatePickedUpPowerUpMessage(Position puPos, int powerUpType)
        {
            // Like the base powerup message, but with no identity, since the pickup carries only
            // the type.
            var message = new GameServerMessage();
            message.pickupPowerupMessage = new PickupPowerupMessage();
            message.pickupPowerupMessage.pos = puPos;
            message.pickupPowerupMessage.senderIdentity = PlayerIdentity;
            message.pickupPowerupMessage.timestamp = CurrentTimeMs;
            message.pickupPowerupMessage.powerupType = powerUpType;

            return message;
        }

        private Position GetCurrentPosition()
        {
            // Uses the transform rather than the body, and always reports zero velocity.
            Position pos = new Position();
            pos.x = transform.position.x;
            pos.y = transform.position.y;
            // powerups are targeted towards the body centroid. 
            // Therefore, in the case that the player is shrunk, therefore unable to roll to a higher vertical position than normal,
            // we must increase the powerup production to match this case.
            if (IsShrunk())
            {
                pos.y += 0.25f;
            }
            pos.vx = 0;
            pos.vy = 0;

            return pos;
        }

        /// <summary>
        /// Player created a powerup on his local collider. Send that so everyone else can create it
        /// </summary>
        public void SendPickedUpPowerupMessage(int powerUpType)
        {
            // Checks only for a networked local player, not for the active state, so it is sent
            // even after finishing.
            if (IsLocalPlayerNetwork())
            {
                var message = CreatePickedUpPowerUpMessage(GetCurrentPosition(), powerUpType);
                message.type = MessageType.PICKUP_POWERUP;
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Player created a powerup on his local collider. Send that so everyone else can create it
        /// </summary>
        public void SendCreatePowerupMessage(Position puPos, int powerUpType, int powerupIdentifier)
        {
            // Sends a creation with no target; calls with no target list bind here, since C#
            // prefers the non-params overload.
            if (IsLocalPlayerNetwork())
            {
                var message = CreateBasePowerUpMessage(puPos, powerUpType, powerupIdentifier);
                message.type = MessageType.CREATE_POWERUP;
                _gameServerModule.Send(message);
            }
        }

        public void SendCreatePowerupMessage(Position puPos, int powerUpType, int powerupIdentifier, params int[] playerTargets)
        {
            // Every given identity is added to the target list in order; an explicit empty array
            // still sends an empty target object.
            if (IsLocalPlayerNetwork())
            {
                var message = CreateBasePowerUpMessage(puPos, powerUpType, powerupIdentifier);
                message.type = MessageType.CREATE_POWERUP;
                message.powerupMessage.target = new PowerupMessage.PowerupTarget();
                for (int i = 0; i < playerTargets.Length; i++)
                {
                    message.powerupMessage.target.targetIdentities.Add(playerTargets[i]);
                }
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Player got a powerup on his local collider and send that info to others using the gameserver
        /// </summary>
        public void OnRemotePickupPowerupMessage(PickupPowerupMessage message)
        {
            // Remote pickups reach the abilities with the sender's identity.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnPickupPowerupMessage(message.senderIdentity, message.powerupType);
            }
        }

        public void OnLocalPickupPowerupMessage(int senderId, int powerupId)
        {
            // Used by the PowerupInventory setter so local players react without waiting for the
            // server.
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnPickupPowerupMessage(senderId, powerupId);
            }
        }

        /// <summary>
        /// Send that a player deployed a powerup
        /// </summary>
        public void SendDeployPowerupMessage(Position puPos, int powerUpType, int powerupIdentifier)
        {
            // Sent only for networked local players, with the deploy type set on the shared
            // powerup fields.
            if (IsLocalPlayerNetwork())
            {
                var message = CreateBasePowerUpMessage(puPos, powerUpType, powerupIdentifier);
                message.type = MessageType.DEPLOY_POWERUP;
                _gameServerModule.Send(message);
            }
        }

        /// <summary>
        /// Changes the shape of the polygon during simulatino (e.g. rolling, slamming, crash, etc.)
        /// </summary>
        public void ChangePolygonSize(Vector2[] points)
        {
            // Replaces path 0 on this collider and on the ghost's, so the ghost collides with the
            // same shape.
            Collider.SetPath(0, points);
            if (ShouldUpdateGhostLogic())
            {
                _ghostCollider.SetPath(0, points);
            }
        }

        /// <summary>
        /// Check if the player has finished the game
        /// </summary>
        public bool IsFinished
        {
            get
            {
                // Setting false is ignored; setting true hides the indicator and switches to
                // Finished.
                return _currentState == PlayerState.Finished;
            }
            set
            {
                if (value)
                {
                    HideMainPlayerIndicator();
                    SetNewState(PlayerState.Finished);
                }
            }
        }

        /// <summary>
        /// Check if the player has requested to finish or has finished the game
        /// </summary>
        public bool FinishRequested
        {
            get
            {
                // Also true once finished. Setting true writes FinishRequested whatever the
                // current state is.
                return _currentState == PlayerState.FinishRequested || _currentState == PlayerState.Finished;
            }
            set
            {
                if (value)
                {
                    SetNewState(PlayerState.FinishRequested);
                }
            }
        }

        /// <summary>
        /// Apply a debuff to the player
        /// </summary>
        public void ApplyDeBuff(Powerup p)
        {
            //if buff is active, disable all debuffs
            if (ActiveBuff && ActiveBuff.IsDefensive)
            {
                return;
            }

            // The list does not reject duplicates, and List.Remove in RemoveDeBuff takes out one
            // occurrence per call.
            ActiveDeBuffs.Add(p);
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                _myAbilities[i].OnDebuff(p, true);
            }
        }

        /// <summary>
        /// Remove a debuff from player
        /// </summary>
        public void RemoveDeBuff(Powerup p)
        {
            // Abilities are told only if the debuff was present, so removing an unknown debuff
            // does nothing.
            if (ActiveDeBuffs.Contains(p))
            {
                ActiveDeBuffs.Remove(p);

                for (int i = 0; i < _myAbilities.Count; ++i)
                {
                    _myAbilities[i].OnDebuff(p, false);
                }
            }
        }

        /// <summary>
        /// On hit due to killing level object (e.g. blocks)
        /// </summary>
        public void HitByKillingLevelObject(int id, KillingObjectType objectType)
        {
            // The object type becomes the powerup type and its id the identifier, with owner 99;
            // the hit is lethal, goes through the buff and CanBeHit checks, and Kill then takes
            // the level-object branch.
            OnHitLocal((int)objectType, id, 99, PlayerHitMessage.HitType.LETHAL);
        }

        public void CreateAfterlife(Vector3? overridePosition)
        {
            for (int i = 0; i < _myAbilities.Count; ++i)
            {
                // Each ability receives the optional position unchanged, with no death animation.
                _myAbilities[i].CreateAfterlife(overridePosition, DeathAnimation.NONE);
            }
        }
    }
}
