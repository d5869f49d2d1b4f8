/*
 * Base behaviour for a powerup component, run as a state machine. It moves from INACTIVE to START
 * on a trigger contact, creation, or buff hit or deflect. It becomes ACTIVE once the owning
 * Powerup's LifeTime reaches Delay, and DONE once the time since activation reaches Duration.
 * LateUpdate drives those timers and, while ACTIVE, calls UpdateModule for subclasses to override.
 * Lifecycle and contact events are forwarded to the EffectModule children gathered by
 * PowerupActivate, so effects fire only after that call. Owner and Powerup must be assigned first,
 * since most paths dereference them.
 */
using com.syvefen.fra.gamePlay;
using UnityEngine;
using System.Collections.Generic;

namespace com.syvefen.fra.powerups
{
    //Requiered for all powerup modules

    public class PowerupModule : MonoBehaviour
    {
        public enum EPowerupModuleState
        {
            INACTIVE,
            START,
            ACTIVE,
            DONE
        }

        /// <summary>
        /// Only moves forward in this class: INACTIVE, START, ACTIVE, DONE. Nothing here sets an
        /// earlier state again.
        /// </summary>
        protected EPowerupModuleState State = EPowerupModuleState.INACTIVE;

        private Powerup _powerup;
        private Player _owner;

        [Header("Other")]
        public float Delay = 0;
        public float Duration;
        public bool OwnerImmune;
        public float OwnerImmuneTime;
        public float OwnerPowerupImmuneTime;
        /// <summary>
        /// These trigger flags are not read in this class. The force module uses TriggerOnCreate,
        /// TriggerOnTouch and TriggerOnDone to choose when to act.
        /// </summary>
        public bool TriggerOnCreate;
        public bool TriggerOnTouch;
        public bool TriggerOnHit;
        public bool TriggerOnDone; //Should do the normal thing + something more when dne.
        public bool ExtendPowerupLifetime;
        public bool DestroyOnDone;
        public bool SetVictimXPosition;
        public bool SetVictimYPosition;
        public Vector2 SetVictimOffset;
        public float AvatarAnimationDuration;

        /// <summary>
        /// Not set in this class. When true for a non-local owner whose Powerup has remote
        /// activation, START waits instead of activating (see ValidRemoteActivation).
        /// </summary>
        protected bool _delayedActivate;
        private bool _hasBeenDelayedActivated;
        /// <summary>
        /// Powerup.LifeTime at the moment of activation; Lifetime is measured from here.
        /// </summary>
        private float _activateTime;

        protected bool _collisionOccured;
        /// <summary>
        /// Filled and drained by subclasses. The force module queues contacts in _updateColliders
        /// and uses _touched to push each player once.
        /// </summary>
        protected List<Player> _touched = new List<Player>();
        protected List<Collider2D> _updateColliders = new List<Collider2D>();

        private List<EffectModule> _effectModules = new List<EffectModule>();

        public bool IsActive
        {
            get
            {
                return State == EPowerupModuleState.ACTIVE;
            }
        }

        //get my powerup
        public Powerup Powerup
        {
            get
            {
                return _powerup;
            }
            set
            {
                _powerup = value;
            }
        }

        public Player Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        public float Lifetime
        {
            get
            {
                // Seconds active, measured on the Powerup's clock: activated at LifeTime 1.5 and
                // now at 4.0 gives 2.5. Returns 0 in every other state, including DONE.
                if (State != EPowerupModuleState.ACTIVE)
                    return 0;

                return Powerup.LifeTime - _activateTime;
            }
        }

        protected virtual void Awake()
        {

        }

        /// <summary>
        /// Broadcasts to the effect modules gathered by LoadAnimationManager. Before
        /// PowerupActivate runs, the list is empty and nothing fires.
        /// </summary>
        protected void TriggerEffect(EffectModule.TriggerType type, GameObject go)
        {
            for (int i = 0; i < _effectModules.Count; ++i)
            {
                _effectModules[i].RequestTrigger(type, go);
            }
        }

        protected virtual void Start()
        {
        }

        public virtual void OnInitialized()
        {
        }

        private void LoadAnimationManager()
        {
            // Collects EffectModule components on this object and its children and hands each the
            // current Powerup, so Powerup must be set before PowerupActivate.
            _effectModules.AddRange(GetComponentsInChildren<EffectModule>());
            for (int i = 0; i < _effectModules.Count; ++i)
            {
                _effectModules[i].Powerup = Powerup;
            }
        }

        public virtual void OnRemoteActivate()
        {
            _hasBeenDelayedActivated = true;
        }

        protected virtual void Update()
        {

        }

        public virtual void OnRaceFinished(Player p)
        {
        }

        protected virtual void FixedUpdate()
        {

        }

        public virtual void PlayerKilled()
        {
        }

        public virtual void PlayerRespawn()
        {
        }

        public virtual float GetRespawnTime()
        {
            return 0;
        }

        /// <summary>
        /// You can use this method to negate respawn position for the given player
        /// so it can be kept alive inside a zone for example.
        /// </summary>
        public virtual bool PowerupCanHit(Player p)
        {
            return true;
        }

        protected virtual void LateUpdate()
        {
            UpdateTimers(Time.deltaTime);
        }

        protected bool ValidRemoteActivation()
        {
            if ((!Owner.IsLocalPlayerNetwork()) && _delayedActivate && Powerup.HaveRemoteActivation)
            {
                return true;
            }
            return false;
        }

        private void UpdateTimers(float delta)
        {
            // START becomes ACTIVE once the Powerup's total LifeTime reaches Delay, not once Delay
            // has passed since START. A contact made after that point therefore activates on the
            // next LateUpdate.
            if (State == EPowerupModuleState.START)
            {
                if (Powerup.LifeTime >= Delay && !ValidRemoteActivation())
                {
                    Activate();
                }
            }

            if (State == EPowerupModuleState.ACTIVE)
            {
                UpdateModule();

                // Checked in the same call as activation, so with Duration 0 a module activates,
                // runs UpdateModule once and finishes within one frame.
                if (Lifetime >= Duration || Duration == 0)
                {
                    Done();
                }
            }
        }

        public virtual void Done()
        {
            // Ensures OnDone runs once, and never for a module that was not activated.
            if (State == EPowerupModuleState.ACTIVE)
            {
                State = EPowerupModuleState.DONE;
                OnDone();
            }
        }

        public virtual void OnDone()
        {
            //Put normal stuff here
            TriggerEffect(EffectModule.TriggerType.OnDone, null);
            Powerup.OnModuleDone(this);
            // Only sets the flag; acting on it is left to the Powerup.
            if (DestroyOnDone)
            {
                Powerup.FlagDeactivate = true;
            }
        }

        protected void Activate()
        {
            _activateTime = Powerup.LifeTime;
            State = EPowerupModuleState.ACTIVE;
            OnActivate();
        }

        protected bool IsOwnerImmune(GameObject owner)
        {
            // When OwnerImmune is set, the owner is skipped entirely. Any object without a Player
            // component also counts as immune, so only players can start the module through
            // OnTriggerEnter2D.
            if (OwnerImmune && owner && owner == Owner.gameObject)
            {
                // this powerup is imune to its owner
                return true;
            }

            Player p = owner.GetComponent<Player>();
            if (!p) return true;


            // Timed windows apply to the owner only. OwnerImmuneTime is compared with time since
            // activation, and OwnerPowerupImmuneTime with the Powerup's age. Because Lifetime is 0
            // before activation, a positive OwnerImmuneTime keeps the owner immune until then.
            bool powerupImmune = owner == Owner.gameObject && OwnerImmuneTime > 0.0f && Lifetime < OwnerImmuneTime;
            bool timeImmune = owner == Owner.gameObject && OwnerPowerupImmuneTime > 0.0f && Powerup.LifeTime < OwnerPowerupImmuneTime;

            return powerupImmune || timeImmune;
        }

        protected virtual void OnActivate()
        {
            if (ExtendPowerupLifetime)
            {
                // Stretches the Powerup so it outlives this module. MaxLifetime 5, LifeTime 4 and
                // Duration 3 leave 1 second, so MaxLifetime grows by 2 to 7.
                float currentLifetimeRemaining = Powerup.MaxLifetime - Powerup.LifeTime;
                if (currentLifetimeRemaining < Duration)
                {
                    Powerup.MaxLifetime += Duration - currentLifetimeRemaining;
                    Debug.Log("Powerup Lifetime increased to " + Powerup.MaxLifetime);
                }
            }

            // Fires at activation, just before the OnActivate trigger, and only for delayed
            // modules.
            if (Delay > 0)
                TriggerEffect(EffectModule.TriggerType.Delay, null);

            TriggerEffect(EffectModule.TriggerType.OnActivate, null);
        }

        protected virtual void UpdateModule()
        {

        }

        public virtual void PowerupActivate()
        {
            LoadAnimationManager();
            TriggerEffect(EffectModule.TriggerType.PowerupActivate, null);
        }

        public virtual void OnPlayerKilled(Player p)
        {
        }

        public virtual void OnPowerupDeactivate()
        {
            TriggerEffect(EffectModule.TriggerType.PowerupDeactivate, null);
        }

        public virtual void OnPowerupFinished()
        {
        }

        public virtual void OnTriggerEnter2D(Collider2D c)
        {
            // Immune contacts neither start the module nor fire the OnTriggerEnter effect.
            if (IsOwnerImmune(c.gameObject)) return;

            if (State == EPowerupModuleState.INACTIVE)
            {
                State = EPowerupModuleState.START;
                // With no delay the module activates within this contact; otherwise LateUpdate
                // activates it later.
                if (Delay <= 0.0f)
                {
                    Activate();
                }
            }

            TriggerEffect(EffectModule.TriggerType.OnTriggerEnter, null);
        }

        public virtual void OnTriggerStay2D(Collider2D collider)
        {

        }

        public virtual void OnTriggerExit2D(Collider2D collider)
        {

        }

        public virtual void OnCollisionEnter2D(Collision2D c)
        {
            _collisionOccured = true;
            TriggerEffect(EffectModule.TriggerType.OnCollision, null);
        }

        public virtual void OnCollisionStay2D(Collision2D c)
        {

        }

        public virtual void PlayerOnCollisionEnter2D(Collision2D collision)
        {

        }

        public virtual void OnSuicide()
        {
            TriggerEffect(EffectModule.TriggerType.OnSuicide, null);
        }

        /// <summary>
        /// Set to a value above 0 to continue stuck insteand of ending (for example a timer)
        /// </summary>
        public virtual float IsStuck()
        {
            return 0.0f;
        }

        public virtual void OnStuck()
        {
            TriggerEffect(EffectModule.TriggerType.OnSticky, null);
        }

        public virtual void OnStuckBreak()
        {

        }

        /// <summary>
        /// Starts the wait for activation without a contact. Does nothing once the module has left
        /// INACTIVE.
        /// </summary>
        public void OnCreate()
        {
            if (State == EPowerupModuleState.INACTIVE)
            {
                State = EPowerupModuleState.START;
            }
        }

        public virtual void OnBuffReplace()
        {
            TriggerEffect(EffectModule.TriggerType.BuffReplace, null);
        }

        public virtual void OnBuffHit()
        {
            if (State == EPowerupModuleState.INACTIVE)
            {
                State = EPowerupModuleState.START;
            }

            TriggerEffect(EffectModule.TriggerType.BuffHit, null);
        }

        public virtual void OnBuffDeflect()
        {
            if (State == EPowerupModuleState.INACTIVE)
            {
                State = EPowerupModuleState.START;
            }

            TriggerEffect(EffectModule.TriggerType.BuffDeflect, null);
        }

        public virtual void OnRemoteHit(Player owner, Player victim)
        {
            TriggerEffect(EffectModule.TriggerType.OnHit, victim.gameObject);
        }

        public virtual void OnRemoteKill(Player killer, Player victim)
        {
            TriggerEffect(EffectModule.TriggerType.OnKill, victim.gameObject);
        }

        public virtual void OwnerKilled()
        {

        }

        public virtual void OnLocalKill(Player killer, Player victim)
        {
            // Snaps the victim on each enabled axis to the Powerup's position plus
            // SetVictimOffset, leaving z and disabled axes as they were. OnLocalHit does the same
            // before its OnHit trigger.
            if (SetVictimXPosition)
            {
                Vector3 tempTransform = victim.transform.position;
                tempTransform.x = Powerup.transform.position.x + SetVictimOffset.x;
                victim.transform.position = tempTransform;
            }

            if (SetVictimYPosition)
            {
                Vector3 tempTransform = victim.transform.position;
                tempTransform.y = Powerup.transform.position.y + SetVictimOffset.y;
                victim.transform.position = tempTransform;
            }

            TriggerEffect(EffectModule.TriggerType.OnKill, victim.gameObject);
        }

        public virtual void OnLocalHit(Player killer, Player victim)
        {
            if (SetVictimXPosition)
            {
                Vector3 tempTransform = victim.transform.position;
                tempTransform.x = Powerup.transform.position.x + SetVictimOffset.x;
                victim.transform.position = tempTransform;
            }

            if (SetVictimYPosition)
            {
                Vector3 tempTransform = victim.transform.position;
                tempTransform.y = Powerup.transform.position.y + SetVictimOffset.y;
                victim.transform.position = tempTransform;
            }

            TriggerEffect(EffectModule.TriggerType.OnHit, victim.gameObject);
        }
    }
}
