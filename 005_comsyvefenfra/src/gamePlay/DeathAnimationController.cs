/*
 * Spawns a player's death effects from pools of prefab instances that are created once and reused.
 * The pooled effects are Spine rigs that copy the player's pose, sprite gibs, small gibs, blood
 * objects and animator-driven decals or flashes. A scene-wide singleton set in Awake creates the
 * empty pools. Init, which needs Awake to have run, fills any empty pool, loads the skull sprite
 * and, in arena matches, pre-creates elimination animations. The GetPrepared helpers hand out pool
 * entries in ring order and reset them. The DeathBy methods then set sprites, colliders, physics
 * and animations, and most register the result with CoolMoments.
 */
using com.syvefen.core.log;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using com.syvefen.fra.utils;
using com.syvefen.fra.spine;
using Spine.Unity;
using Spine;

namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// Keeps one live instance in the static Instance property; a second copy destroys its own
    /// GameObject in Awake.
    /// </summary>
    public class DeathAnimationController : MonoBehaviour
    {
        // Singleton Members
        public static DeathAnimationController Instance { get; private set; }

        // Texture Arrays
        public Sprite[] _sharedTextures;
        private Dictionary<string, Sprite> _leftTexture;
        private Dictionary<string, Sprite> _rightTexture;
        /// <summary>
        /// Holds the skull sprite under the key "skull", filled by CacheResources and read by
        /// SpawnSkull; reading it before Init runs throws KeyNotFoundException, since the
        /// dictionary indexer does so on a missing key.
        /// </summary>
        private Dictionary<string, Sprite> _skullTexture;

        // Animation Members
        private RuntimeAnimatorController _decalController;
        /// <summary>
        /// Loaded in Awake from Resources; Resources.Load returns null when the asset is missing,
        /// and an Animator given a null controller plays nothing.
        /// </summary>
        private RuntimeAnimatorController _lightningFlashController;
        private RuntimeAnimatorController _burnAnimatorController;

        // Part
        public GameObject[] ArenaEliminationPrefabs;
        /// <summary>
        /// Number of elimination instances that InitArenaEliminations creates up front;
        /// GetArenaEliminationAnimation creates more when none is available.
        /// </summary>
        public int ArenaEliminationsToInstatiate;

        /// <summary>
        /// Incremented once for every elimination instance created, whether up front or on demand.
        /// </summary>
        private int _maxArenaEliminations;
        private int _nextArenaElimination;


        // Pool Size determines the number of objects which will be instantiated at the beginning of each match.
        public int SpinePoolSizeShared = 8;


        /// <summary>
        /// Each pool size below sets both how many objects Init creates and where that pool's ring
        /// index wraps back to 0.
        /// </summary>
        public int SpriteDeathPoolSize = 8;

        /// <summary>
        /// Drawn on by eyeballs, bones, brains, guts, rockets and GetGib, so a single death can
        /// take many entries from this pool.
        /// </summary>
        public int SmallDeathPoolSize = 8;

        public int SpriteBloodParticlePoolSize = 8;

        /// <summary>
        /// Animator pool shared by decals, the lightning flash and the lava burn effect.
        /// </summary>
        public int AnimatorAnimationPoolSize = 8;

        public int BloodSplatPoolSize = 8;

        // Prefab members
        public GameObject SpineDeathRigPrefab;

        /// <summary>
        /// Gib prefabs need a GibGameObject component on their root, because InitGibPool stores
        /// GetComponent&lt;GibGameObject&gt;() of each instance.
        /// </summary>
        public GameObject SpriteDeathGibPrefab;

        public GameObject SmallDeathGibPrefab;

        /// <summary>
        /// The splatter and splat prefabs are pooled as plain GameObjects through InitPool rather
        /// than InitGibPool.
        /// </summary>
        public GameObject BloodSplatterPrefab;

        public GameObject AnimatorAnimationPrefab;

        public GameObject BloodSplatPrefab;

        // Pool Members
        int _nextSpineRigIndex = 0;
        /// <summary>
        /// Ring indices: each points at the next entry its pool hands out, and it wraps to 0 when
        /// it reaches that pool's size field.
        /// </summary>
        int _nextSawbladeDeathPoolIndex = 0;
        int _nextSmallGibsPoolIndex = 0;
        int _nextBloodSplatterPoolIndex = 0;
        int _nextAnimatorPoolIndex = 0;
        int _bloodSplatPoolIndex = 0;

        /// <summary>
        /// Created empty in Awake and filled by Init; entries are reused and never removed.
        /// </summary>
        List<GibGameObject> _spineRigPool;
        List<GibGameObject> _spriteGibPool;
        List<GibGameObject> _smallGibsPool;
        List<GameObject> _bloodSplatterPool;
        List<GibGameObject> _animatorPool;
        List<GameObject> _splatPool;

        /// <summary>
        /// Parent transform of every pooled instance, found or created in Awake.
        /// </summary>
        GameObject _poolParent;


        // Contants
        Vector3 _spineOffset = new Vector3(0, -0.43f, 0);
        /// <summary>
        /// Largest accepted angle in degrees between the surface normal and the reversed ray
        /// direction for a decal to be placed.
        /// </summary>
        float maxDecalAngle = 50;
        /// <summary>
        /// Length in world units of the decal raycast.
        /// </summary>
        float maxDecalDistance = 2.5f;
        /// <summary>
        /// Seconds left on the pool check timer; Update counts it down and CheckPools restarts it.
        /// </summary>
        float _checkPoolTimer = 0;

        // Part
        List<Component> _arenaEliminationAnimations;



        /// <summary>
        /// Restarts the timer with a random 3 to 5 seconds only once the timer has reached zero or
        /// below, so repeated calls before then change nothing.
        /// </summary>
        void CheckPools()
        {
            if (_checkPoolTimer <= 0)
            {
                _checkPoolTimer = UnityEngine.Random.Range(3f, 5f);
            }
        }


        /// <summary>
        /// Sets up the singleton, the animator controllers and the empty collections; Init depends
        /// on these collections existing.
        /// </summary>
        void Awake()
        {
            // A duplicate controller removes itself, so Instance keeps pointing at the first one
            // that woke.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            // Paths are relative to a Resources folder.
            _decalController = Resources.Load<RuntimeAnimatorController>("Animation/DecalAnimator");
            _lightningFlashController = Resources.Load<RuntimeAnimatorController>("Animation/PowerupLightningFlashAnimator");
            _burnAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/LavaBurn1");

            // The pools start empty, so the first Init sees Count 0 and fills them.
            _spineRigPool = new List<GibGameObject>();
            _spriteGibPool = new List<GibGameObject>();
            _smallGibsPool = new List<GibGameObject>();
            _bloodSplatterPool = new List<GameObject>();
            _animatorPool = new List<GibGameObject>();
            _splatPool = new List<GameObject>();

            _leftTexture = new Dictionary<string, Sprite>();
            _rightTexture = new Dictionary<string, Sprite>();
            _skullTexture = new Dictionary<string, Sprite>();

            // GameObject.Find matches active objects by name only; when none is found, a new root
            // object with that name becomes the container.
            _poolParent = GameObject.Find("GibsContainer");
            if (_poolParent == null)
            {
                _poolParent = new GameObject("GibsContainer");
            }

            _arenaEliminationAnimations = new List<Component>();
        }


        void Start()
        {
        }


        /// <summary>
        /// Counts the pool check timer down by frame time while it is positive.
        /// </summary>
        void Update()
        {
            if (_checkPoolTimer > 0)
            {
                _checkPoolTimer -= Time.deltaTime;
            }
        }


        #region Init, Pooling and Caching

        /// <summary>
        /// Initializes all the pools that are still empty and caches the textures needed for the match.
        /// </summary>
        /// <param name="players">Players currently participating in the match</param>
        /// <param name="isArenaGame">If true, we're in an arena match, so instantiate arena eliminations, etc.</param>
        public void Init(List<Player> players, bool isArenaGame = false)
        {
            // Pools are filled before the skull sprite is cached; a pool that is already filled
            // keeps its current size and contents.
            InitGibPool(_spineRigPool, SpinePoolSizeShared, SpineDeathRigPrefab);
            InitGibPool(_spriteGibPool, SpriteDeathPoolSize, SpriteDeathGibPrefab);
            InitPool(_bloodSplatterPool, SpriteBloodParticlePoolSize, BloodSplatterPrefab);
            InitGibPool(_animatorPool, AnimatorAnimationPoolSize, AnimatorAnimationPrefab);
            InitGibPool(_smallGibsPool, SmallDeathPoolSize, SmallDeathGibPrefab);
            InitPool(_splatPool, BloodSplatPoolSize, BloodSplatPrefab);
            CacheResources(players);

            // Arena elimination objects are created only for arena matches; in other matches they
            // are created on demand by GetArenaEliminationAnimation.
            if (isArenaGame)
            {
                InitArenaEliminations();
            }
        }

        /// <summary>
        /// Instantiates one elimination from a randomly chosen prefab, keeps it inactive and
        /// returns its IArenaEliminationAnimation; it returns null and logs an error when no
        /// prefabs are set.
        /// </summary>
        IArenaEliminationAnimation InitOneArenaElimination()
        {
            if(ArenaEliminationPrefabs.Length == 0)
            {
                Loggers.Animation.Error("No ArenaEliminationPrefabs given to DeathAnimationController. Could not instatiate elimination animation.");
                return null;
            }

            // The integer overload of Random.Range excludes its upper bound, so with 3 prefabs the
            // index is 0, 1 or 2.
            int prefabIndex = UnityEngine.Random.Range(0, ArenaEliminationPrefabs.Length);
            GameObject newArenaElimination = GameObject.Instantiate(ArenaEliminationPrefabs[prefabIndex]);
            // Parented to this controller, so the elimination object moves and is destroyed along
            // with it.
            newArenaElimination.transform.SetParent(this.transform);

            IArenaEliminationAnimation arenaEliminationAnimation = newArenaElimination.GetComponent<IArenaEliminationAnimation>();
            // Stored as Component so PlayArenaElimination can reach its gameObject; the cast works
            // because GetComponent returns a component instance.
            _arenaEliminationAnimations.Add((Component)arenaEliminationAnimation);

            _maxArenaEliminations++;
            // Stays inactive until PlayArenaElimination switches it on.
            newArenaElimination.SetActive(false);

            return arenaEliminationAnimation;
        }

        /// <summary>
        /// Called by Init(), which is called at level load.
        /// </summary>
        void InitArenaEliminations()
        {
            // Creates ArenaEliminationsToInstatiate instances; zero or a negative value creates
            // none.
            for (int i = 0; i < ArenaEliminationsToInstatiate; i++)
            {
                InitOneArenaElimination();
            }
        }


        /// <summary>
        /// Returns an availible ArenaEliminationAnimation that can be used to indicate a player elimnation.
        /// </summary>
        /// <returns></returns>
        public IArenaEliminationAnimation GetArenaEliminationAnimation()
        {
            IArenaEliminationAnimation arenaEliminationAnimation = null;
            // The loop has no break, so when several animations are available the one latest in
            // the list is returned.
            for (int i=0; i < _arenaEliminationAnimations.Count; i++)
            {

                var availibleArenaEliminationAnimation = (_arenaEliminationAnimations[i] as IArenaEliminationAnimation);

                if (availibleArenaEliminationAnimation.IsAvailable())
                {
                    arenaEliminationAnimation = availibleArenaEliminationAnimation;
                }
            }
            //No availible anmation found, creating a new one.
            if (arenaEliminationAnimation == null)
            {
                Loggers.Animation.Info("Did not find available ArenaEliminationAnimation. Creating new.");
                // Grows the list by one; the result is still null when ArenaEliminationPrefabs is
                // empty.
                arenaEliminationAnimation = InitOneArenaElimination();
            }
            return arenaEliminationAnimation;
        }

        /// <summary>
        /// Caches the skull texture.
        /// </summary>
        /// <param name="players">Players currently participating in the match</param>
        void CacheResources(List<Player> players)
        {
            // Only the skull sprite is loaded; the players argument is not used here.
            _skullTexture["skull"] = Resources.Load<Sprite>("Images/death/death_skull_single");
        }

        #endregion



        #region Spawn / Despawn

        /// <summary>
        /// Every pooled object starts hidden and parented under the container.
        /// </summary>
        GameObject InstantiatePoolObject(GameObject poolObjectPrefab)
        {
            GameObject gibsObject = (GameObject)Instantiate(poolObjectPrefab, _poolParent.transform);
            HidePoolObject(gibsObject);

            return gibsObject;
        }


        /// <summary>
        /// Adds new GameObjects from prefab to the given pool if the pool is still empty.
        /// To be used for caching, call at start of each match!
        /// </summary>
        /// <param name="pool">Pool which shall be filled</param>
        /// <param name="poolSize">Amount of objects to pool.</param>
        void InitPool(List<GameObject> pool, int poolSize, GameObject poolObjectPrefab)
        {
            // A pool that already has entries is left alone, so a changed size field has no effect
            // after the first Init.
            if (pool.Count > 0)
            {
                Loggers.Animation.Trace("DeathAnimation: Pool already initialized. Size {0}", pool.Count);
                return;
            }

            for (int i = 0; i < poolSize; i++)
            {
                // Creates poolSize hidden instances; a size of zero or less leaves the pool empty.
                pool.Add(InstantiatePoolObject(poolObjectPrefab));
            }
        }


        /// <summary>
        /// Adds new GibGameObject from prefab to the given pool if the pool is still empty.
        /// To be used for caching, call at start of each match!
        /// </summary>
        /// <param name="pool">Pool which shall be filled</param>
        /// <param name="poolSize">Amount of objects to pool.</param>
        void InitGibPool(List<GibGameObject> pool, int poolSize, GameObject poolObjectPrefab)
        {
            if (pool.Count > 0)
            {
                Loggers.Animation.Trace("DeathAnimation: Gib Pool already initialized. Size {0}", pool.Count);
                return;
            }

            for (int i = 0; i < poolSize; i++)
            {
                pool.Add(InstantiatePoolObject(poolObjectPrefab).GetComponent<GibGameObject>());
            }
        }

        /// <summary>
        /// Hide a prefab by deactivating it and setting it's position outside the level.
        /// Sets position instead of using move, because fly-in animations will attempt to move this object out of sight otherwise
        /// </summary>
        /// <param name="obj">gameobject</param>
        void HidePoolObject(GameObject obj)
        {
            // The object is deactivated first, and is then moved 1000 units left of the world
            // origin.
            obj.SetActive(false);
            obj.transform.position = Vector3.left * 1000;
        }

        /// <summary>
        /// Activates colliders for certain gibs
        /// </summary>
        void SetActiveColliders(BoxCollider2D box, CircleCollider2D circle, PolygonCollider2D polygon, params ColliderType[] colTypes)
        {
            // The Unity null checks let callers pass a gib that lacks one of the colliders. Every
            // collider present is first switched off, so ColliderType.None leaves all three
            // disabled.
            if (box)
            {
                box.enabled = false;
            }
            if (circle)
            {
                circle.enabled = false;
            }
            if (polygon)
            {
                polygon.enabled = false;
            }

            // Each flag is ORed across all requested types. Passing Box and Cicle enables the box
            // and circle colliders and leaves the polygon collider off.
            for (int i = 0; i < colTypes.Length; i++)
            {
                if (box)
                {
                    box.enabled = box.enabled || (colTypes[i] == ColliderType.Box);
                }
                if (circle)
                {
                    circle.enabled = circle.enabled || (colTypes[i] == ColliderType.Cicle);
                }
                if (polygon)
                {
                    polygon.enabled = polygon.enabled || (colTypes[i] == ColliderType.Polygon);
                }
            }
        }


        /// <summary>
        /// Gets the next gib game object from the pool, activates it and copies the player's outfit, scale, rotation and position to it.
        /// </summary>
        /// <param name="player">Player to copy skeleton transform information from</param>
        /// <returns></returns>
        GibGameObject GetPreparedSpineRig(Player player)
        {
            // Takes the next rig in ring order. This happens even if that rig is still playing an
            // earlier death, so more than SpinePoolSizeShared rigs in use at once restart the
            // oldest.
            GibGameObject gibObj = _spineRigPool[_nextSpineRigIndex];

            SpineSetupController spineController = gibObj.SpineSetupController;
            SpineDeathAnimationHandler spineDeathAnimationHandler = gibObj.SpineDeathAnimationHandler;

            // Gives the rig the dying player's outfit, then hides every attachment except the head
            // and body; the death handlers can change what is shown afterward.
            spineController.SetOutfit(player.GetPlayerOutfit());

            spineController.HideAllAttachments();
            spineController.ShowHead();
            spineController.ShowBody();
            // Resets a tint that a previous use of this pooled rig may have left.
            spineDeathAnimationHandler.SetSkeletonColor(Color.white);

            // Box and circle colliders start off; callers choose which to enable through
            // SetActiveColliders.
            gibObj.BoxCollider2D.enabled = false;
            gibObj.CircleCollider2D.enabled = false;

            // Copies the scale of the player's SkeletonAnimation child and the rotation of the
            // player model, so the rig matches the player's on-screen pose.
            gibObj.transform.localScale = player.PlayerModel.GetComponentInChildren<SkeletonAnimation>().transform.localScale;
            gibObj.transform.rotation = player.PlayerModel.transform.rotation;

            gibObj.gameObject.SetActive(true);

            _nextSpineRigIndex++;
            // With the default size of 8, the ninth call returns the rig from the first call
            // again.
            if (_nextSpineRigIndex >= SpinePoolSizeShared)
            {
                _nextSpineRigIndex = 0;
            }

            // The rig sits 0.43 units below the player's transform position.
            gibObj.transform.position = player.transform.position + _spineOffset;
            gibObj.Prepare();

            return gibObj;
        }


        /// <summary>
        /// Gets the next gib game object from the sprite gib pool and activates it.
        /// </summary>
        /// <param name="player">Player the gib belongs to</param>
        /// <returns></returns>
        GibGameObject GetPreparedSpriteDeathGib(Player player)
        {
            // Takes the next sprite gib in ring order; its position and sprite are left for the
            // caller to set.
            GibGameObject gibObj = _spriteGibPool[_nextSawbladeDeathPoolIndex];
            gibObj.gameObject.SetActive(true);

            _nextSawbladeDeathPoolIndex++;
            if (_nextSawbladeDeathPoolIndex >= SpriteDeathPoolSize)
            {
                _nextSawbladeDeathPoolIndex = 0;
            }

            gibObj.BoxCollider2D.enabled = false;
            gibObj.CircleCollider2D.enabled = false;

            // Prepare runs before the scale is reset to one, so this method's scale overrides any
            // scale set inside Prepare.
            gibObj.Prepare();
            gibObj.transform.localScale = Vector3.one;
            return gibObj;
        }


        /// <summary>
        /// Gets the next gib game object from the small gib pool and activates it.
        /// </summary>
        /// <param name="player">Player the gib belongs to</param>
        /// <returns></returns>
        GibGameObject GetPreparedSmallDeathGib(Player player)
        {
            // Same ring handling as the sprite gib pool; callers set the sprite, position and
            // velocity.
            GibGameObject gibObj = _smallGibsPool[_nextSmallGibsPoolIndex];
            gibObj.gameObject.SetActive(true);

            _nextSmallGibsPoolIndex++;
            if (_nextSmallGibsPoolIndex >= SmallDeathPoolSize)
            {
                _nextSmallGibsPoolIndex = 0;
            }
            gibObj.BoxCollider2D.enabled = false;
            gibObj.CircleCollider2D.enabled = false;
            gibObj.Prepare();
            gibObj.transform.localScale = Vector3.one;
            return gibObj;
        }



        GibGameObject GetPreparedAnimatorObject()
        {
            // Clears the state left by a previous use, namely the lifetime, the animator
            // controller and the sprite, so each caller assigns its own.
            GibGameObject gibObj = _animatorPool[_nextAnimatorPoolIndex];

            _nextAnimatorPoolIndex++;
            if (_nextAnimatorPoolIndex >= AnimatorAnimationPoolSize)
            {
                _nextAnimatorPoolIndex = 0;
            }
            gibObj.gameObject.SetActive(true);
            gibObj.DeactivateAfterDelay.Lifetime = 0;
            var gibAnimator = gibObj.Animator;
            gibAnimator.Stop();
            gibAnimator.runtimeAnimatorController = null;
            gibObj.SpriteRenderer.sprite = null;

            return gibObj;
        }

        #endregion



        #region Utilities

        /// <summary>
        /// Spawns an eye gib with a circle collider at the player's position, or at offsetObject's
        /// position when one is given.
        /// </summary>
        GameObject GetEyeball(Player player, GameObject offsetObject = null)
        {
            GibGameObject gibObj = GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D,gibObj.PolygonCollider2D, ColliderType.Cicle);

            // _sharedTextures is indexed by the integer value of the SharedTextures enum, so the
            // array order must follow that enum.
            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)SharedTextures.GibEye];

            var rigidbody = gibObj.Rigidbody2D;
            // The eye keeps the player's velocity and gains an upward boost of 0 to 10; if the
            // player was still, the eye gets only that random upward speed.
            rigidbody.velocity = player.Velocity + Vector2.up * UnityEngine.Random.value * 10;
            // Random.value is in 0 to 1, so the spin ranges from -100 to 0 and is never positive.
            rigidbody.angularVelocity = (UnityEngine.Random.value - 1) * 100;
            newGib.transform.position = player.transform.position;

            if (offsetObject)
            {
                newGib.transform.position = offsetObject.transform.position;
            }

            gibObj.Despawn(3, 0.5f);

            CoolMoments.Get().AddGib(player, SharedTextures.GibEye, newGib);

            return newGib;
        }

        /// <summary>
        /// Spawns a bone gib with all colliders off; force scales both its launch speed and its
        /// spin.
        /// </summary>
        GameObject GetBone(Player player, float force = 0)
        {
            GibGameObject gibObj = GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.None);

            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)SharedTextures.GibBone];

            // With a force of zero this method sets no velocity or spin at all.
            if (force > 0)
            {
                var rigidbody = gibObj.Rigidbody2D;
                // Up plus a random point in the unit circle gives a vertical factor between 0 and
                // 2. With a force of 20, the upward speed is therefore 0 to 40.
                rigidbody.velocity = (Vector2.up + UnityEngine.Random.insideUnitCircle) * force;
                rigidbody.angularVelocity = (UnityEngine.Random.value - 1) * force * 1000;
            }

            newGib.transform.position = player.transform.position;

            gibObj.Despawn(3, 0.5f);

            CoolMoments.Get().AddGib(player, SharedTextures.GibBone, newGib);

            return newGib;
        }

        /// <summary>
        /// Spawns a brain gib that keeps the player's velocity plus 15 units per second downward.
        /// </summary>
        GameObject GetBrain(Player player, GameObject offsetObject = null)
        {
            GibGameObject gibObj = GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.None);


            var rigidbody = gibObj.Rigidbody2D;
            rigidbody.velocity = player.Velocity + Vector2.down * 15;

            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)SharedTextures.GibBrain1];

            newGib.transform.position = player.transform.position;

            if (offsetObject)
            {
                newGib.transform.position = offsetObject.transform.position;
            }

            CoolMoments.Get().AddGib(player, SharedTextures.GibBrain1, newGib);

            return newGib;
        }

        /// <summary>
        /// Spawns a guts gib carrying a random fraction, between 0 and 1, of the player's velocity,
        /// and returns the gib so callers can adjust it.
        /// </summary>
        GibGameObject GetRandomGuts(Player player)
        {
            GibGameObject gibObj = GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.None);

            newGib.transform.position = player.transform.position;


            var rigidbody = gibObj.Rigidbody2D;
            rigidbody.velocity = player.Velocity * UnityEngine.Random.value;

            // Random.Range(1, 3) gives 1 or 2, so texIndex is 3 or 5, one of two guts entries in
            // SharedTextures.
            int texIndex = (UnityEngine.Random.Range(1, 3) * 2) + 1;
            SharedTextures texture = (SharedTextures)texIndex;

            CoolMoments.Get().AddGib(player, texture, newGib);

            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)texture];


            gibObj.Despawn(3, 0.5f);

            return gibObj;
        }


        /// <summary>
        /// Spawns a rocket gib. Its velocity is the player's velocity plus a random x of -30 to 15
        /// and a random y of 0 to 15, and it gets a fixed torque.
        /// </summary>
        GameObject GetRandomRocket(Player player)
        {
            GibGameObject gibObj = GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.None);

            var rigidbody = gibObj.Rigidbody2D;
            rigidbody.velocity = player.Velocity + new Vector2(UnityEngine.Random.Range(-30f, 15f), UnityEngine.Random.value * 15);
            rigidbody.AddTorque(30);

            // The upper bound is excluded, so the texture index is 13 or 14.
            int texIndex = UnityEngine.Random.Range(13, 15);
            SharedTextures texture = (SharedTextures)texIndex;
            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)texture];
            newGib.transform.position = player.transform.position;


            return newGib;
        }

        /// <summary>
        /// Places a decal where a ray from the player hits terrain. It returns the decal object, or
        /// null when there is no hit, the surface is too steep or the decal type is unhandled.
        /// </summary>
        GameObject CheckForDecal(Player player, DecalType decalType, Vector3 dir, Vector3 rayoffset, float scale = 1)
        {
            // The ray starts at the player's position shifted by rayoffset and travels at most
            // maxDecalDistance through Player.TERRAIN_MASK.
            var hit = Physics2D.Raycast(player.transform.position + rayoffset, dir, maxDecalDistance, Player.TERRAIN_MASK);
            if (hit.collider == null)
            {
                return null;
            }

            // For a downward ray onto flat ground, the normal points up and matches -dir, so the
            // angle is 0. A slope tilted 60 degrees exceeds 50 and gets no decal.
            float angle = Vector2.Angle(hit.normal, -dir);
            if (angle > maxDecalAngle)
            {
                return null;
            }

            SharedTextures texture = SharedTextures.Invalid;
            string clipname = null;

            switch (decalType)
            {
                // WallBlood uses an empty clip name, so its decal is a static sprite with no
                // animation.
                case DecalType.WallBlood://No anim
                    texture = SharedTextures.DecalBloodSmall;
                    clipname = string.Empty;
                    break;
                case DecalType.Blood://Blood AnimatorAnimationPrefab
                    texture = (UnityEngine.Random.value > 0.5f) ? SharedTextures.DecalBlood1 : SharedTextures.DecalBlood2;
                    clipname = "BloodDecalAnimation";

                    break;
                case DecalType.Burnt:// Burn Animator Animation
                    texture = SharedTextures.DecalBurnt;
                    clipname = "BurntDecalAnimation";

                    break;
            }

            // Any decal type without a case keeps Invalid and places nothing.
            if (texture == SharedTextures.Invalid)
            {
                return null;
            }

            GibGameObject gibObj = GetPreparedAnimatorObject();
            gibObj.SpriteRenderer.sprite = this._sharedTextures[(int)texture];
            // The local position is zeroed first, then the world position is set to the hit point
            // with z = 0.
            gibObj.transform.localPosition = Vector3.zero;
            gibObj.transform.position = new Vector3(hit.point.x, hit.point.y);
            // Turns the sprite so its up axis faces out of the hit surface.
            gibObj.transform.up = hit.normal;
            gibObj.transform.localScale = Vector3.one * scale;

            if (!string.IsNullOrEmpty(clipname))
            {
                Animator animator = gibObj.Animator;
                animator.runtimeAnimatorController = this._decalController;
                // Layer -1 plays the first state with that name found on any layer, and normalized
                // time 0 starts it from the beginning.
                animator.Play(clipname, -1, 0);
            }

            return gibObj.gameObject;
        }


        /// <summary>
        /// Spawns a small gib with the given sprite and collider at the player's position; the
        /// caller sets its velocity and may move it.
        /// </summary>
        GibGameObject GetGib(Player player, SharedTextures texture, ColliderType colliderType)
        {
            GibGameObject gibObj = this.GetPreparedSmallDeathGib(player);

            GameObject newGib = gibObj.gameObject;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, colliderType);

            newGib.transform.position = player.transform.position;
            gibObj.SpriteRenderer.sprite = _sharedTextures[(int)texture];
            return gibObj;
        }
        #endregion

        #region Deathsource animations


        /// <summary>
        /// Uses two rigs in turn, a head that flies off with a circle collider and a body with a
        /// polygon collider; CoolMoments records the head rig.
        /// </summary>
        public void DeathByBeartrap(Player player)
        {
            //head
            GibGameObject gibObj = GetPreparedSpineRig(player);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            var rigidbody = gibObj.Rigidbody2D;
            // The head gets an impulse of 1000 along a random unit direction tilted upward.
            rigidbody.AddForce((UnityEngine.Random.insideUnitCircle.normalized + Vector2.up) * 1000);
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Cicle);
            gibObj.Despawn(0.5f, 0.5f);
            sdah.MirrorPose(player.Spine.GetSkeleton());

            sdah.SetDeathLoseHead();
            rigidbody.simulated = true;
            rigidbody.velocity = Vector2.up * 3 + Vector2.right * 5;
            // The head rig is kept here because gibObj is reassigned to the body rig below.
            GibGameObject headGibObj = gibObj;

            //body
            gibObj = GetPreparedSpineRig(player);
            sdah = gibObj.SpineDeathAnimationHandler;
            rigidbody = gibObj.Rigidbody2D;
            rigidbody.AddForce(UnityEngine.Random.insideUnitCircle.normalized * 2000);
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Polygon);
            gibObj.Despawn(0.5f, 0.5f);
            sdah.MirrorPose(player.Spine.GetSkeleton());

            sdah.SetDeathBody();
            rigidbody.simulated = true;
            rigidbody.velocity = Vector2.zero;

            CoolMoments.Get().AddGib(player, DeathAnimation.LOSEHEAD, headGibObj.gameObject);
        }

        /// <summary>
        /// Spawns two guts gibs at the player's position; offset is not applied here.
        /// </summary>
        public void DeathBySawblade(Player player, Vector3 offset)
        {
            for (int i = 0; i < 2; i++)
            {
                GetRandomGuts(player);
            }
        }

        /// <summary>
        /// Spawns five guts gibs. Each one's position moves to the player's position plus offset,
        /// and its velocity is replaced with the player's velocity plus a random spread of up to
        /// 10.
        /// </summary>
        public void DeathByBeam(Player player, Vector3 offset)
        {
            for (int i = 0; i < 5; i++)
            {
                GibGameObject gibObj = GetRandomGuts(player);
                gibObj.transform.position = player.transform.position + offset;
                gibObj.Rigidbody2D.velocity = player.Velocity + UnityEngine.Random.insideUnitCircle * 10;
                // Both random factors lie in 0 to 1 and the sine of 0 to π is also in 0 to 1, so
                // the spin stays between 0 and 1.
                gibObj.Rigidbody2D.angularVelocity = UnityEngine.Random.value * Mathf.Sin(UnityEngine.Random.value * Mathf.PI);
            }
        }

        /// <summary>
        /// Like the bear trap death, but the head rig plays the headshot animation, falls 2 units
        /// per second faster than the player and spins at 300.
        /// </summary>
        public void DeathByHeadshot(Player player)
        {
            //head
            GibGameObject gibObj = GetPreparedSpineRig(player);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            var rigidbody = gibObj.Rigidbody2D;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Cicle);
            sdah.MirrorPose(player.Spine.GetSkeleton());
            sdah.SetDeathHeadshot();

            rigidbody.velocity = player.Velocity + Vector2.down * 2;
            rigidbody.simulated = true;
            rigidbody.angularVelocity = 300;
            gibObj.Despawn(0.5f, 0.5f);
            GibGameObject headGibObj = gibObj;

            //body
            gibObj = GetPreparedSpineRig(player);
            sdah = gibObj.SpineDeathAnimationHandler;
            rigidbody = gibObj.Rigidbody2D;
            rigidbody.AddForce(UnityEngine.Random.insideUnitCircle.normalized * 2000);
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Polygon);
            gibObj.Despawn(0.5f, 0.5f);
            sdah.MirrorPose(player.Spine.GetSkeleton());

            sdah.SetDeathBody();
            rigidbody.simulated = true;
            rigidbody.velocity = Vector2.zero;

            CoolMoments.Get().AddGib(player, DeathAnimation.HEADSHOT, headGibObj.gameObject);
        }

        /// <summary>
        /// Handles only BEES; any other animation value does nothing.
        /// </summary>
        public void TimedEvent(DeathAnimation anim, SpineDeathAnimationHandler spine, Player p)
        {
            switch (anim)
            {

                case DeathAnimation.BEES:
                    spine.SetDeathBody();
                    GetEyeball(p, spine.gameObject);
                    GetEyeball(p, spine.gameObject);
                    GetBrain(p, spine.gameObject);
                    // The ray offset is the spine rig's position minus the player's, so the decal
                    // ray starts at the rig, not at the player.
                    CheckForDecal(p, DecalType.Blood, Vector3.down, spine.gameObject.transform.position - p.transform.position);
                    break;
            }
        }

        /// <summary>
        /// One body rig with a polygon collider and pose mirroring; two eyes and a brain are
        /// spawned at the rig's position.
        /// </summary>
        public void DeathByBees(Player p)
        {
            GibGameObject gibObj = GetPreparedSpineRig(p);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Polygon);
            sdah.SetDeathBody();
            GetEyeball(p, sdah.gameObject);
            GetEyeball(p, sdah.gameObject);
            GetBrain(p, sdah.gameObject);

            Rigidbody2D rigidbody = gibObj.Rigidbody2D;
            gibObj.Despawn(1, 0.5f);
            sdah.MirrorPose(p.Spine.GetSkeleton());
            rigidbody.simulated = true;

            CoolMoments.Get().AddGib(p, DeathAnimation.BEES, gibObj.gameObject);
        }

        /// <summary>
        /// Uses 4 bones plus 10 guts, 14 small gibs in all. With the default small pool of 8 the
        /// ring wraps inside this call, so the last six requests reconfigure objects taken earlier
        /// in the same death.
        /// </summary>
        public void DeathByHitWall(Player p)
        {
            for (int i = 0; i < 4; i++)
            {
                GetBone(p, 20);
            }

            for (int i = 0; i < 10; i++)
            {
                GetRandomGuts(p);
            }
        }

        /// <summary>
        /// Places a sprite gib at the player's position with the cached skull sprite and a circle
        /// collider.
        /// </summary>
        public void SpawnSkull(Player player)
        {
            GibGameObject gibObj = GetPreparedSpriteDeathGib(player);
            gibObj.transform.position = player.transform.position;
            gibObj.SpriteRenderer.sprite = _skullTexture["skull"];
            // A missing skull asset leaves the sprite null, so the skull is invisible and only a
            // warning is logged.
            if (gibObj.SpriteRenderer.sprite == null)
            {
                Debug.LogWarning("SpawnSkull() skull texture missing : skull invisible");
            }
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Cicle);
        }

        /// <summary>
        /// Freezes a rig in the player's pose, shows a lightning flash from the animator pool and
        /// leaves a burnt decal below.
        /// </summary>
        public void DeathByElectrocution(Player player)
        {
            GibGameObject gibObj = GetPreparedSpineRig(player);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            var rigidbody = gibObj.Rigidbody2D;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Box, ColliderType.Cicle);
            sdah.MirrorPose(player.Spine.GetSkeleton());

            // The rig is taken out of physics, so it stays where the player died.
            rigidbody.simulated = false;
            rigidbody.velocity = Vector2.zero;

            // The flash stays active until the delegate below switches it off.
            GibGameObject lightnigflash = GetPreparedAnimatorObject();
            lightnigflash.transform.position = player.transform.position;
            Animator anim = lightnigflash.Animator;
            anim.runtimeAnimatorController = _lightningFlashController;
            anim.Play("Flash");

            // Passed to SetDeathByLightning. When invoked, it spawns the skull and hides the
            // flash; the flash captured here is a pool entry that later requests can reuse.
            Spine.AnimationState.StartEndDelegate deathAnimStart = delegate (Spine.AnimationState state, int index)
            {
                SpawnSkull(player);
                lightnigflash.gameObject.SetActive(false);
            };

            sdah.SetDeathByLightning(deathAnimStart);

            // decal
            CheckForDecal(player, DecalType.Burnt, Vector3.down, Vector3.zero);

            // CoolMoments records the rig for this death.
            CoolMoments.Get().AddGib(player, DeathAnimation.ELECTRECUTE, gibObj.gameObject);
        }


        /// <summary>
        /// Like DeathByElectrocution, but it has no flash and no skull, and it forwards the time
        /// and player to the spine handler.
        /// </summary>
        public void DeathByElectrocutionTrap(Player player, float time)
        {

            GibGameObject gibObj = GetPreparedSpineRig(player);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            var rigidbody = gibObj.Rigidbody2D;
            SetActiveColliders(gibObj.BoxCollider2D, gibObj.CircleCollider2D, gibObj.PolygonCollider2D, ColliderType.Box, ColliderType.Cicle);
            sdah.MirrorPose(player.Spine.GetSkeleton());
            // The player's renderer is hidden so only the rig shows; the delegate below switches
            // it back on.
            player.Renderer.enabled = false;

            rigidbody.simulated = false;
            rigidbody.velocity = Vector2.zero;

            Spine.AnimationState.StartEndDelegate deathAnimStart = delegate (Spine.AnimationState state, int index)
            {
                player.Renderer.enabled = true;
            };

            sdah.SetDeathByLightningTrap(deathAnimStart, time, player);

            // decal
            CheckForDecal(player, DecalType.Burnt, Vector3.down, Vector3.zero);

            CoolMoments.Get().AddGib(player, DeathAnimation.ELECTROCUTE_TRAP, gibObj.gameObject);
        }


        /// <summary>
        /// Spawns two eyeballs and two bones with a force of 10; the powerup argument is not read.
        /// </summary>
        public void DeathByAnvil(Player player, powerups.Powerup powerup)
        {
            //eyes
            GetEyeball(player);
            GetEyeball(player);

            //bones
            for (int i = 0; i < 2; i++)
            {
                GetBone(player, 10);
            }
        }


        public void DeathByShrink(Player player, powerups.Powerup powerup)
        {

        }



        /// <summary>
        /// Spawns five guts, plus four more when the player owns the powerup, nine in all, and then
        /// a skull.
        /// </summary>
        public void DeathByExplosion(Player player, powerups.Powerup powerup)
        {
            for (int i = 0; i < 5; i++)
            {
                GetRandomGuts(player);
            }


            // A null powerup counts as not owned by the player.
            if (powerup != null && powerup.Owner == player)
            {
                for (int i = 0; i < 4; i++)
                {
                    GetRandomGuts(player);
                }
            }

            SpawnSkull(player);
        }


        /// <summary>
        /// The rig is taken out of physics and plays the headshot animation in place, while two
        /// eyes and a brain drop from the player's position.
        /// </summary>
        public void DeathByHeadStuckInRoof(Player player)
        {
            //head
            GibGameObject gibObj = GetPreparedSpineRig(player);
            SpineDeathAnimationHandler sdah = gibObj.SpineDeathAnimationHandler;
            var rigidbody = gibObj.Rigidbody2D;
            rigidbody.simulated = false;
            sdah.MirrorPose(player.Spine.GetSkeleton());

            sdah.SetDeathHeadshot();

            GetEyeball(player);
            GetEyeball(player);
            GetBrain(player);

            CoolMoments.Get().AddGib(player, DeathAnimation.HEADSTUCKINROOF, gibObj.gameObject);
        }

        /// <summary>
        /// Plays the lava burn animation 0.4 units above the player and scatters five burnt gibs
        /// placed at named bones of the player's skeleton.
        /// </summary>
        public void DeathByBurning(Player player)
        {
            GibGameObject animatorGibObject = GetPreparedAnimatorObject();
            animatorGibObject.transform.position = player.transform.position + Vector3.up * 0.4f;

            Animator burnAnimator = animatorGibObject.Animator;

            // Animator's bool conversion skips the controller and clip when the pooled object has
            // no animator.
            if (burnAnimator)
            {
                burnAnimator.runtimeAnimatorController = _burnAnimatorController;
                burnAnimator.Play("LavaBurn", -1, 0);
            }


            // Each burnt gib keeps 20 or 30 percent of the player's velocity; the five gibs take
            // five entries from the small pool.
            GibGameObject gib = GetGib(player, SharedTextures.GibBurnt1, ColliderType.Cicle);
            gib.transform.position = player.Spine.GetBonePosition("head");
            gib.Rigidbody2D.velocity = player.Velocity * 0.2f;

            gib = GetGib(player, SharedTextures.GibBurnt2, ColliderType.Box);
            gib.transform.position = player.Spine.GetBonePosition("arm_l_lower");
            gib.Rigidbody2D.velocity = player.Velocity * 0.2f;

            gib = GetGib(player, SharedTextures.GibBurnt2, ColliderType.Box);
            gib.transform.position = player.Spine.GetBonePosition("arm_r_lower");
            gib.Rigidbody2D.velocity = player.Velocity * 0.3f;

            gib = GetGib(player, SharedTextures.GibBurnt3, ColliderType.Box);
            gib.transform.position = player.Spine.GetBonePosition("foot_l");
            gib.Rigidbody2D.velocity = player.Velocity * 0.2f;

            gib = GetGib(player, SharedTextures.GibBurnt3, ColliderType.Box);
            gib.transform.position = player.Spine.GetBonePosition("foot_r");
            gib.Rigidbody2D.velocity = player.Velocity * 0.3f;

            CoolMoments.Get().AddGib(player, DeathAnimation.BURNING, animatorGibObject.gameObject);
        }

        /// <summary>
        /// Gets an available elimination animation, or a new one, then turns its object on and
        /// starts it for the player.
        /// </summary>
        public void PlayArenaElimination(Player player)
        {

            IArenaEliminationAnimation arenaEliminationAnimation = GetArenaEliminationAnimation();
            // Null here means no elimination prefabs are configured, so nothing is shown.
            if(arenaEliminationAnimation == null)
            {
                return;
            }
            Component arenaEliminationAnimationObject = (arenaEliminationAnimation as Component);
            // The object is activated before Activate is called, because pooled eliminations are
            // kept inactive between uses.
            arenaEliminationAnimationObject.gameObject.SetActive(true);

            arenaEliminationAnimation.Activate(player);
        }
        #endregion
    }
}
