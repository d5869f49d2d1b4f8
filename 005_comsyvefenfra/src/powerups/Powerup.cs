/*
 * Runs one pooled powerup item in a Unity scene. It copies tuning values from the JSON config onto
 * its child PowerupModule components, then activates, ticks and deactivates itself while passing
 * game events (touches, hits, kills, respawns, delayed deploy) on to those modules. Start sorts
 * the child modules into trigger lists before Activate, so Owner must be set first. Update
 * advances LifeTime while active; once inactive it counts down a deactivate timer and then
 * disables the GameObject. Static state (the Pool list, the container objects and the cached icon
 * image) is shared by all instances, and GetInstatiatedPowerup finds pooled instances by
 * IDENTIFIER and ITEMID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.syvefen.core.log;

using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.powerups
{
	
	public class Powerup : MonoBehaviour
	{
		/// <summary>
		/// BUFF makes this the owner's single ActiveBuff in Activate and Deactivate. DEBUFF is the
		/// only type EnableDeBuffs acts on.
		/// </summary>
		public enum EPowerupType
		{
			INVALID,
			GLOBAL,
			PROJECTILE,
			BUFF,
			DEBUFF
		}

		public enum PowerupCategory
		{
			OFFENSIVE,
			TRAP,
			SPEED,
			DEFENSIVE,
			GLOBALOFFENSIVE,
			UTILITY,
			SPECIAL_TELEPORTER
		}

		/// <summary>
		/// Shared by every instance. The first Awake finds a scene object with this name or creates
		/// one.
		/// </summary>
		public static GameObject PowerupContainer = null;
		
		/// <summary>
		/// Key into Config.Instance.PowerupConfig.powerups, and the type checked when
		/// GetInstatiatedPowerup matches pooled instances.
		/// </summary>
		[Header ("IDs")]
		public int ITEMID = 9999;
		
		/// <summary>
		/// Filled by AddToPool and searched by GetInstatiatedPowerup. Any instance's OnDestroy
		/// clears it for all.
		/// </summary>
		public static List<Powerup> Pool = new List<Powerup>();
		
		public Player Owner { get; set; }
		
		public GameObject Visual;
		
		/// <summary>
		/// Seconds after activation before the deploy step. While above zero the powerup stays
		/// attached, and the local owner's Update calls OnDelayedActivate. That call resets this to
		/// 0, so the step runs once.
		/// </summary>
		public float RemoteActivationDelay;
		public bool HaveRemoteActivation;
		
		public Rigidbody2D Body;
		
		private bool _active;
		
		public Vector3 VisualOffset { get; set; }

		public bool Active
		{
			get
			{
				return _active;
			}
		}
		
		public List<int> RemoteTargets;

		/// <summary>
		/// Counts down only while inactive. A value above zero means the finish step in
		/// UpdateDeactivate is still pending.
		/// </summary>
		private float _deactivateTimer;
		private bool _flagDeactivate;
		public float LifeTime { get; set; }

		public bool FlagDeactivate
		{
			get
			{
				return _flagDeactivate;
			}
			// Setting true tells every module it is Done, even if the flag was already true.
			// Setting false notifies nothing.
			set
			{
				if (value)
				{
					for (int i = 0; i < _moduleList.Count; ++i)
					{
						_moduleList[i].Done();
					}
				}

				_flagDeactivate = value;
			}
		}

		/// <summary>
		/// Checked only in Start: when set, the deploy step runs at once at
		/// FlagRemoteActivatePosition instead of waiting.
		/// </summary>
		public bool FlagRemoteActivate;
		public Position FlagRemoteActivatePosition;

		/// <summary>
		/// While true, Update pins the transform to the owner's bone or above the owner.
		/// </summary>
		private bool _attached = false;
		public string AttachedToBone;
		

		/// <summary>
		/// Modules whose OnCreate runs in Activate. OnModuleDone removes entries.
		/// </summary>
		private List<PowerupModule> _onCreate = new List<PowerupModule>();
		
		/// <summary>
		/// Modules that receive the trigger and collision callbacks. OnModuleDone removes entries.
		/// </summary>
		private List<PowerupModule> _onTouch = new List<PowerupModule>();

		/// <summary>
		/// Modules told of buff hits and deflects. OnModuleDone leaves them here.
		/// </summary>
		private List<PowerupModule> _onHit = new List<PowerupModule>();

		private List<PowerupModulePlayer> _playerModules = new List<PowerupModulePlayer>();

        /// <summary>
        /// Every child module in the order found. Broadcast events, Done and respawn-time sums use
        /// this list, and OnModuleDone never shrinks it.
        /// </summary>
        private List<PowerupModule> _moduleList = new List<PowerupModule>();




		[Header ("Timers")]

        public float MaxLifetime = 0.0f;
        /// <summary>
        /// Delay between Deactivate and disabling the GameObject. A value of 0 or less becomes
        /// 0.001, so the object finishes on the next inactive frame.
        /// </summary>
        public float DeactivateDelay = 0.0f;
        public bool DeactivateDelayHideVisual;
        /// <summary>
        /// When true, UpdateLifetimeScale shrinks the Visual to zero over the last 0.5 seconds of
        /// MaxLifetime.
        /// </summary>
        public bool LifetimeScaling = false;
		
		[Header ("Powerup definition")]
		public EPowerupType PowerupType = EPowerupType.PROJECTILE; 
		public PowerupCategory Category = PowerupCategory.OFFENSIVE;
		public bool IsDefensive = false;
		/// <summary>
		/// A value above zero makes a local player's pickup request a roulette ability with this
		/// value.
		/// </summary>
		public float Roulette;
		public PlayerHitMessage.HitType HitType = PlayerHitMessage.HitType.NON_LETHAL;
		public bool LastsThroughDeath = false;
		

		[Header ("Avatar animations")]
		public string AvatarUseAnimation = String.Empty;
		public string AvatarIdleAnimation = String.Empty;
		public DeathAnimation AvatarHitAnimation = DeathAnimation.NONE;
		public DeathAnimation AvatarKillAnimation = DeathAnimation.NONE;
		
		public GameObject AvatarHitObject;

		[Header ("LevelMechanicInteraction")]
		public LevelMechanicControlObject LevelMechanicControl;

		public LevelAreaEffect LevelAreaEffect { get; private set; }

		private static Image _powerUpImage = null;
		
		/// <summary>
		/// -1 means no kill target. The KillTargetIndex setter keeps SendKillTarget in step with
		/// it.
		/// </summary>
		private int _killTargetIndex = -1;
        public bool SendKillTarget { get; set; }

		public PowerupsData JSONData;
		
		/// <summary>
		/// Treats the JSON value as missing when the prefab holds a non-default value and the JSON
		/// holds exactly the default. In that case it logs and keeps the prefab value; otherwise
		/// the JSON value wins. Example with default 0: prefab 5 and JSON 0 logs and keeps 5, while
		/// prefab 0 and JSON 3 becomes 3.
		/// </summary>
		public void ApplyJSONData(ref float currentvalue, float jsonvalue, float defaultvalue, string valueName = "NOT GIVEN")
		{
			if(currentvalue != defaultvalue && jsonvalue == defaultvalue)
				Debug.LogError("Powerup JSONData FLOAT Missing Error " + name + " at : " + valueName);
			else
				currentvalue = jsonvalue;
		}
		
		/// <summary>
		/// Same missing-field rule as the float overload, using bool equality.
		/// </summary>
		public void ApplyJSONData(ref bool currentvalue, bool jsonvalue, bool defaultvalue, string valueName = "NOT GIVEN")
		{
			if(currentvalue != defaultvalue && jsonvalue == defaultvalue)
				Debug.LogError("Powerup JSONData BOOL Missing Error " + name + " at : " + valueName);
			else
				currentvalue = jsonvalue;
		}

		/// <summary>
		/// Must run before modules read their tuning. Each module type is tuned only when the JSON
		/// entry has that subsection.
		/// </summary>
		public void LoadJSONData()
		{
            if (JSONData != null) return;	//Do this once - objects are re-used but lets not cost CPU until its used
			
			// The out argument writes JSONData directly, so a miss leaves it null and the next
			// call looks the entry up again.
			Config.Instance.PowerupConfig.powerups.TryGetValue(ITEMID,out JSONData);
			if (JSONData == null)
			{
				Debug.LogError("Powerup not found in JSON file. " + ITEMID);
				return;
			}
			
			ApplyJSONData(ref MaxLifetime,JSONData.lifetime,0.0f,"MaxLifetime");
			
			PowerupModuleForce[] forceModules = GetComponentsInChildren<PowerupModuleForce>();
			for(int i = 0; i < forceModules.Length; i ++)
			{
				if(JSONData.force != null)
				{
					ApplyJSONData(ref forceModules[i].Force,JSONData.force.Force,0.0f,"Force");
				}
			}
			
			PowerupModuleKill[] killModules = GetComponentsInChildren<PowerupModuleKill>();
			for(int i = 0; i < killModules.Length; i ++)
			{
				if(JSONData.kill != null)
				{
					ApplyJSONData(ref killModules[i].KillRadius,JSONData.kill.KillRadius,0.0f,"KillRadius");
					ApplyJSONData(ref killModules[i].ImmuneDistance,JSONData.kill.Distance,0.0f,"ImmuneDistance");
					ApplyJSONData(ref killModules[i].RespawnTime,JSONData.kill.RespawnTime,0.0f,"RespawnTime");
				}
			}
			
			PowerupModulePhysics[] physicsModules = GetComponentsInChildren<PowerupModulePhysics>();
			for(int i = 0; i < physicsModules.Length; i ++)
			{
				if(JSONData.physics != null)
				{
					
					// Passing InstantForce.x by ref compiles only because InstantForce is a field
					// of a struct type. Each axis is checked on its own.
					ApplyJSONData(ref physicsModules[i].InstantForce.x,JSONData.physics.InstantForceX,0.0f,"InstantForceX");
					ApplyJSONData(ref physicsModules[i].InstantForce.y,JSONData.physics.InstantForceY,0.0f,"InstantForceY");
					ApplyJSONData(ref physicsModules[i].MaxSpeed,JSONData.physics.MaxSpeed,0.0f,"MaxSpeed");
					ApplyJSONData(ref physicsModules[i].Acceleration,JSONData.physics.Acceleration,0.0f,"Acceleration");
					ApplyJSONData(ref physicsModules[i].Torque,JSONData.physics.Torque,0.0f,"Torque");
					ApplyJSONData(ref physicsModules[i].Sticky,JSONData.physics.Sticky,0.0f,"Sticky");
				}
			}
			
			PowerupModulePlayer[] playerModules = GetComponentsInChildren<PowerupModulePlayer>();
			for(int i = 0; i < playerModules.Length; i ++)
			{
				if(JSONData.player != null)
				{
					// Multipliers and Size use 1.0 as their default, so a JSON value of 1.0 counts
					// as missing when the prefab holds another value.
					ApplyJSONData(ref playerModules[i].MaxSpeedMultiplier,JSONData.player.MaxSpeedMultiplier,1.0f,"MaxSpeedMultiplier");
					ApplyJSONData(ref playerModules[i].AccellerationMultiplier,JSONData.player.AccelerationMultiplier,1.0f,"AccellerationMultiplier");
					ApplyJSONData(ref playerModules[i].JumpForceMultiplier,JSONData.player.JumpForceMultiplier,1.0f,"JumpForceMultiplier");
					ApplyJSONData(ref playerModules[i].GravityModifier,JSONData.player.GravityModifier,0.0f,"GravityModifier");
					ApplyJSONData(ref playerModules[i].Teleport,JSONData.player.Teleport,0.0f,"Teleport");
					ApplyJSONData(ref playerModules[i].Stealth,JSONData.player.Stealth,0.0f,"Stealth");
					ApplyJSONData(ref playerModules[i].Size,JSONData.player.Size,1.0f,"Size");
					ApplyJSONData(ref playerModules[i].Catch,JSONData.player.Catch,0.0f,"Catch");
				}	
			}
			
			
		}
		
		/// <summary>
		/// Setting KillTargetIndex through its property also clears SendKillTarget for a reused
		/// instance.
		/// </summary>
		public void Awake()
		{
			KillTargetIndex = -1;
			
			if (!Body) Body = GetComponent<Rigidbody2D>();
			
			if (!PowerupContainer)
			{
				PowerupContainer = GameObject.Find("ActivePowerups");
				if (!PowerupContainer)
				{
					PowerupContainer = new GameObject();
					PowerupContainer.name = "ActivePowerups";
				}
			}
			
			if (AvatarHitObject)
				AvatarHitObject.SetActive(false);
			
			if (Visual)
			{
				VisualOffset = Visual.transform.localPosition;
			}
			
			if (LevelMechanicControl)
				LevelMechanicControl.OnEnterWater = new LevelMechanicControlObject.OnEnter(this.OnEnterWater);
		}
		
		
		/// <summary>
		/// Collects child PowerupModules and gives each one this powerup and its Owner. A module
		/// can land in several trigger lists, and every module goes into _moduleList before its
		/// OnInitialized runs. Start calls this before Activate, so Activate's loops see the
		/// modules.
		/// </summary>
		private PowerupModule[] InstantiatePowerupModule()
		{
			var modules = GetComponentsInChildren<PowerupModule>();
			
			for (int i = 0; i < modules.Length; ++i)
			{
				var module = modules[i];
				
				module.Owner = Owner;
				module.Powerup = this;
				
				// Moves every module's transform to be a direct child of this powerup, flattening
				// any nesting.
				module.transform.parent = transform;
				
				if (module.TriggerOnCreate)
				{
					_onCreate.Add(module);
				}
				
				if (module.TriggerOnTouch)
				{
					_onTouch.Add(module);
				}

				if (module.TriggerOnHit)
				{
					_onHit.Add(module);
				}
				
				_moduleList.Add (module);
				
				module.OnInitialized();
			}

			var playerModules = GetComponentsInChildren<PowerupModulePlayer>();

			if (playerModules.Length > 0)
				_playerModules.AddRange(playerModules);

			// HaveRemoteActivation is only ever raised here, never cleared.
			if (RemoteActivationDelay > 0.0f)
				HaveRemoteActivation = true;
			
			return modules;
		}

		public PowerupModulePlayer[] GetPlayerModules()
		{
			return _playerModules.ToArray();
		}

		/// <summary>
		/// An instance with no Owner at Start disables itself and sets up no modules.
		/// </summary>
		public void Start()
		{
			if (Owner == null)
			{
				gameObject.SetActive(false);
				Debug.LogError("You have a active powerup in the level : POWERUP SETACTIVE = FALSE BECAUSE U HAVE NO OWNER, JACKASS");
				return;
			}
			
			InstantiatePowerupModule();
			
			Activate();
			
			// Runs the deploy step straight after Activate, which has just attached the powerup if
			// RemoteActivationDelay is above zero.
			if (FlagRemoteActivate)
				OnDelayedActivate(FlagRemoteActivatePosition);
		}

		public void OnPickup (Player owner)
		{
			if (Roulette > 0.0f && owner.IsLocalPlayer)
				owner.AbilityRequest (Player.EAbilityRequest.REQUEST_ROULETTE, Roulette);
			
		}

		/// <summary>
		/// Pool is static, so destroying any one powerup empties the list for all. Deactivate
		/// returns early when there is no owner or the powerup is already inactive.
		/// </summary>
		void OnDestroy()
		{
			Pool.Clear();
			Deactivate();
		}

		/// <summary>
		/// Finds the icon Image once by its UI path and caches it. If the path is absent nothing
		/// changes. itemID -1 hides the icon; any other value shows that item's icon.
		/// </summary>
		public static void ShowPowerupIcon(Player owner, int itemID)
		{
			if(_powerUpImage == null)
			{
				if(GameObject.Find("Canvas/Anchor/PowerUpButtonArea/PowerUpButton/PowerupIcon") == null)
					return;
				
				_powerUpImage = GameObject.Find("Canvas/Anchor/PowerUpButtonArea/PowerUpButton/PowerupIcon").GetComponent<Image>();
			}
		
			
			if(itemID == -1)
			{
				_powerUpImage.enabled = false;
				return;
			}
			
			_powerUpImage.sprite = GameController.GetPowerupIcon(itemID);
			_powerUpImage.enabled = true;
		}
		
		/// <summary>
		/// Sums every module's respawn time and falls back to __default when the sum is 0 or less.
		/// Example: modules returning 0 and 2.5 give 2.5, while all zeros give __default.
		/// </summary>
		public float GetRespawnTimeOverride(float __default)
		{
			float time = 0.0f;
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				time += _moduleList[i].GetRespawnTime();
			}
			
			if(time <= 0.0f)
				return __default;
			
			return time;
		}
		
		public void PlayerRespawn()
		{
            for (int i = 0; i < _moduleList.Count; ++i)
            {
                _moduleList[i].PlayerRespawn();
            }
		}
		
		/// <summary>
		/// Sums AvatarAnimationDuration over all modules, with 0 for an empty list.
		/// </summary>
		public float GetAvatarAnimationDuration()
		{
			float time = 0;
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				time += _moduleList[i].AvatarAnimationDuration;
			}
			
			return time;			
		}

		public float GetAvatarAnimationDurationRemaining()
		{
			float time = 0;
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				time += _moduleList[i].AvatarAnimationDuration;
			}

			return time;
		}
		
		/// <summary>
		/// A non-empty bone name follows that bone. The Vector2 widens to a Vector3 with z 0.
		/// Otherwise the powerup sits 0.4 above the owner and keeps its own z.
		/// </summary>
		private void UpdateAttached()
		{
			if(AttachedToBone.Length > 0)
			{
				Vector2 pos = Owner.Spine.GetBonePosition(AttachedToBone);
				transform.position = pos;
			}
			else
				transform.position = new Vector3(Owner.transform.position.x, Owner.transform.position.y + 0.4f, transform.position.z);
			
		}

		/// <summary>
		/// Scales velocity per axis. Example: velocity (4, -6) with reduction (0.5, 0.2) becomes
		/// (2, -1.2).
		/// </summary>
		void OnEnterWater()
		{
			if (Body)
				Body.velocity = Vector2.Scale(Body.velocity, LevelMechanicControl.Swimming.EntrySpeedReduction);
		}

		/// <summary>
		/// With RemoteActivationDelay at 0 this is false as soon as LifeTime is non-negative.
		/// </summary>
		private bool WaitingForDeployActivate()
		{
			return LifeTime < RemoteActivationDelay;
		}

		private Vector3 _lifetimeOriginalScale = Vector3.zero;

		/// <summary>
		/// Works only with a Visual assigned and runs even while inactive. When the next frame will
		/// fall inside the 0.5 second window but the current t is still above 1, it captures the
		/// current scale. It then scales that captured value by t, clamped to 0..1. Example:
		/// MaxLifetime 3 and LifeTime 2.6 give t = 0.8, so the scale is 80%.
		/// </summary>
		private void UpdateLifetimeScale()
		{
			if (!LifetimeScaling)
				return;

			float EndTime = 0.5f;
			var deltaT = (MaxLifetime - (LifeTime + Time.deltaTime)) / EndTime;
			
			if (deltaT <= 1.0f && Visual)
			{
				float t = (MaxLifetime - LifeTime) / EndTime;

				if (t > 1.0f)
					_lifetimeOriginalScale = Visual.transform.localScale;

				t = Mathf.Clamp (t, 0.0f, 1.0f);

				Visual.transform.localScale = _lifetimeOriginalScale * t;
			}
		}

		/// <summary>
		/// An inactive powerup only counts down its deactivate timer. When Deactivate fires
		/// mid-frame, the rest of this frame's steps still run with _active false.
		/// </summary>
		public void Update()
		{
			UpdateLifetimeScale();

			if (!_active)
			{
				UpdateDeactivate();
				return;
			}

			LifeTime += Time.deltaTime;

			if (MaxLifetime > 0.0f && LifeTime > MaxLifetime)
				Deactivate();
			
			if (_attached)
				UpdateAttached();

			// Only the local owner starts the deploy here. Other clients get it through
			// FlagRemoteActivate and a network position. OnDelayedActivate zeroes
			// RemoteActivationDelay, so this fires once.
			if (RemoteActivationDelay > 0.0f && !WaitingForDeployActivate())
			{
				if (!Owner)
				{
					Debug.LogError("You may have a Powerup in your scene that was not instatiated by a player");
					return;
				}
				else
				{
					if (Owner.IsLocalPlayer)
						OnDelayedActivate(null);
				}
			}
			
			// A deactivation request waits until any pending deploy delay has passed.
			if (FlagDeactivate && !WaitingForDeployActivate())
				Deactivate();
		}
		
		void FixedUpdate()
		{
			
		}

        /// <summary>
        /// Uses the owner's x and y, raised 0.25 when the owner is shrunk, with velocity zeroed.
        /// </summary>
        private Position GetPowerUpSpawnPosition()
        {
            Position pos = new Position()
            {
                x = Owner.transform.position.x,
                y = Owner.transform.position.y,
            };
            
            if (Owner.IsShrunk())
            {
                pos.y += 0.25f;
            }
                 
            pos.vx = 0.0f;
            pos.vy = 0.0f;
            
            return pos;
       }

		/// <summary>
		/// Only the local network owner sends the deploy event. A given network position places the
		/// powerup at the owner's z; otherwise it goes to the computed spawn point and keeps its
		/// own z. The powerup then detaches back to scale 1.
		/// </summary>
		public void OnDelayedActivate(Position networkPosition)
		{
            Position pos = GetPowerUpSpawnPosition();

            if (Owner.IsLocalPlayerNetwork())
            {
                Owner.OnPowerupEvent_Deploy(pos, this);
            }

			if (networkPosition != null)
				transform.position = new Vector3(networkPosition.x, networkPosition.y, Owner.transform.position.z);
			else
				transform.position = new Vector3(pos.x, pos.y, transform.position.z);
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnRemoteActivate();
			}
			
			SetAttached (false);
			
			RemoteActivationDelay = 0.0f;
		}
		
		/// <summary>
		/// Called on the previous buff when a new buff activates. Modules are told first, then the
		/// old buff deactivates.
		/// </summary>
		public void OnBuffReplace()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnBuffReplace();
			}
			
			Deactivate();
		}
		
		/// <summary>
		/// Does nothing while already active. OnCreate modules run before the buff swap, and the
		/// old buff's Deactivate clears ActiveBuff before this claims it. Resetting FlagDeactivate
		/// to false does not trigger module Done calls.
		/// </summary>
		public void Activate()
		{
			if (Active)
				return;

			Loggers.Game.Trace ("activate");
			
			if (_onCreate.Count > 0)
			{
				for (int i = 0; i < _onCreate.Count; ++i)
				{
					_onCreate[i].OnCreate();
				}
			}
			
			if (PowerupType == EPowerupType.BUFF)
			{
				if (Owner.ActiveBuff != null)
					Owner.ActiveBuff.OnBuffReplace();
			
				Owner.ActiveBuff = this;
			}
			
			SetRenderVisual(true);

			_active = true;
			
			FlagDeactivate = false;

			LifeTime = 0.0f;
			
            if (Owner.IsLocalPlayerNetwork())
            {
                Position pos = GetPowerUpSpawnPosition();
                Owner.OnPowerupEvent_Create(pos, this);
            }

			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].PowerupActivate();
			}

			if (RemoteActivationDelay > 0.0f)
				SetAttached(true);
			
			SetActivatorActive (true);
			
			if (AvatarUseAnimation.Length > 0)
				Owner.Spine.PlayUseAnimation(AvatarUseAnimation,ITEMID);

			if (AvatarIdleAnimation.Length > 0)
				Owner.Spine.PlayAvatarPowerupAnimation(AvatarIdleAnimation,ITEMID);
		}
		
		
		
		/// <summary>
		/// Does nothing when no Visual is assigned.
		/// </summary>
		private void SetRenderVisual(bool b)
		{
			if (Visual)
				Visual.SetActive(b);
		}
		
		/// <summary>
		/// Sets the scale outright: 0.6 on x and y while attached, 1 when detached, replacing any
		/// other scale.
		/// </summary>
		private void SetAttached(bool enabled)
		{
			_attached = enabled;
			
			if (_attached)
			{
				transform.localScale = new Vector3(0.6f,0.6f,1.0f);
			}
			else
			{
				transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			}
		}
		
		/// <summary>
		/// This and the two setters below each push one flag, plus Owner and this powerup, to every
		/// VisualActivator under Visual. Unlike SetRenderVisual, they need Visual assigned.
		/// </summary>
		private void SetActivatorActive(bool a)
		{
			VisualActivator[] va = Visual.GetComponentsInChildren<VisualActivator>();
            
			for (int i = 0; i < va.Length; ++i)
			{
				va[i].Active = a;
				va[i].Owner = Owner;
				va[i].MyPowerup = this;
			}
		}
		
		private void SetActivatorTrigger(bool a)
		{
			VisualActivator[] va = Visual.GetComponentsInChildren<VisualActivator>();
			
			for (int i = 0; i < va.Length; ++i)
			{
				va[i].Trigger = a;
				va[i].Owner = Owner;
				va[i].MyPowerup = this;
			}
		}
		
		private void SetActivatorDeactive(bool a)
		{
			VisualActivator[] va = Visual.GetComponentsInChildren<VisualActivator>();
			
			for (int i = 0; i < va.Length; ++i)
			{
				va[i].Deactive = a;
				va[i].Owner = Owner;
				va[i].MyPowerup = this;
			}
		}
		
        public void OnTriggerEnter2D(Collider2D collider)
        {
            if (_onTouch.Count > 0)
            {

                for (int i = 0; i < _onTouch.Count; ++i)
                {
                    _onTouch[i].OnTriggerEnter2D(collider);
                }
            }
        }

        public void OnTriggerStay2D(Collider2D collider)
        {
            if (_onTouch.Count > 0)
            {
                for (int i = 0; i < _onTouch.Count; ++i)
                {
                    _onTouch[i].OnTriggerStay2D(collider);
                }
            }
        }

        public void OnTriggerExit2D(Collider2D collider)
        {
            if (_onTouch.Count > 0)
            {
                for (int i = 0; i < _onTouch.Count; ++i)
                {
                    _onTouch[i].OnTriggerExit2D(collider);
                }
            }
        }

        /// <summary>
        /// A module handler may end in OnModuleDone, which removes it from _onTouch. Looping over a
        /// copy still reaches every module registered when the collision began.
        /// </summary>
        public void OnCollisionEnter2D(Collision2D c)
        {
            if (_onTouch.Count > 0)
            {
                List<PowerupModule> modules = new List<PowerupModule>();
                modules.AddRange(_onTouch);

                for (int i = 0; i < modules.Count; ++i)
                {
                    modules[i].OnCollisionEnter2D(c);
                }
            }
        }

        public void OnCollisionStay2D(Collision2D c)
        {
            if (_onTouch.Count > 0)
            {
                for (int i = 0; i < _onTouch.Count; ++i)
                {
                    _onTouch[i].OnCollisionStay2D(c);
                }
            }
        }

        public void PlayerOnCollisionEnter2D(Collision2D collision)
        {
            if (_onTouch.Count > 0)
            {
                for (int i = 0; i < _onTouch.Count; ++i)
                {
                    _onTouch[i].PlayerOnCollisionEnter2D(collision);
                }
            }
        }
		
		/// <summary>
		/// The blocked event goes to CoolMoments only when at least one hit module exists.
		/// </summary>
		public void OnBuffHit(int powerupType, int powerupOwner)
		{
			if (_onHit.Count > 0)
			{
				for (int i = 0; i < _onHit.Count; ++i)
				{
					_onHit[i].OnBuffHit();
				}

				CoolMoments.Get().OnPlayerBlocked(powerupOwner);
			}
		}
		
		public void OnBuffDeflect()
		{
			if (_onHit.Count > 0)
			{
				for (int i = 0; i < _onHit.Count; ++i)
				{
					_onHit[i].OnBuffDeflect();
				}
			}
		}

		public void OnRemoteHit(Player owner, Player victim)
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnRemoteHit(owner, victim);
			}
		}
		
		public void OnHitLocal(Player owner, Player victim)
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnLocalHit(owner, victim);
			}	
		}

		public void OnLocalKill(Player killer, Player victim)
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnLocalKill(killer, victim);
			}
		}

		private void OwnerKilled()
		{
            for (int i = 0; i < _moduleList.Count; ++i)
            {
                _moduleList[i].OwnerKilled();
            }
		}

		public void OnRemoteKill(Player killer, Player victim)
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnRemoteKill(killer, victim);
			}
		}

		/// <summary>
		/// Stops create and touch callbacks for the module only. It stays in _moduleList and
		/// _onHit, so broadcast events still reach it.
		/// </summary>
		public void OnModuleDone(PowerupModule module)
		{
			_onCreate.Remove (module);
			_onTouch.Remove (module);
		}
		
		/// <summary>
		/// Needs an owner and an active state. With DeactivateDelay at 0 or less, the 0.001 timer
		/// lets the next inactive Update finish at once. Otherwise the Visual may be hidden now and
		/// finishing waits out the delay. Debuffs are removed from all players last.
		/// </summary>
		private void Deactivate()
		{
			if (!Owner)
				return;

			if (!_active)
				return;
			
			if (Owner.ActiveBuff == this && PowerupType == EPowerupType.BUFF)
				Owner.ActiveBuff = null;
			
			if (AvatarIdleAnimation.Length > 0)
				Owner.Spine.ClearAvatarPowerupAnimations();

			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnPowerupDeactivate();
			}
			
			_deactivateTimer = DeactivateDelay;
			
            if (_deactivateTimer <= 0.0f)
            {
                _deactivateTimer = 0.001f;
            }
            else if (DeactivateDelayHideVisual)
                SetRenderVisual(false);
			
			_active = false;
			
			EnableDeBuffs(false, Owner);
		}
		
		/// <summary>
		/// Every module must allow the hit; an empty module list allows it.
		/// </summary>
		private bool PowerupCanHit(Player p)
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				if (!_moduleList[i].PowerupCanHit(p))
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Unless LastsThroughDeath is set, raising FlagDeactivate makes modules Done now and lets
		/// Update deactivate once any deploy wait is over.
		/// </summary>
		public void ActiveBuffPlayerKilled()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].PlayerKilled();
			}

			if (!LastsThroughDeath)
				FlagDeactivate = true;
		}
		
		/// <summary>
		/// While active, only the killed player's debuff is removed. Modules are then told, with an
		/// extra owner-killed notice when the victim is the owner.
		/// </summary>
		public void OnPlayerKilled(Player p)
		{
			if (Active)
				EnableDeBuffs(false, Owner, p);
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnPlayerKilled(p);
			}

			if (p == Owner)
			{
				OwnerKilled();
			}
		}

		public void OnRaceFinished(Player p)
		{
			if (Active)
				EnableDeBuffs(false, Owner, p);
			
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				_moduleList[i].OnRaceFinished(p);
			}		
		}

		public void OnRespawn (Player p)
		{
			if (Active)
				EnableDeBuffs(false, Owner, p);
		}
		
		private bool _debuffsAdded = false;
		
		/// <summary>
		/// Acts only for DEBUFF powerups and skips the owner. A specific player narrows it to that
		/// player. When adding, it skips players that modules refuse or that cannot be hit, and it
		/// does nothing if debuffs were already added. Removal goes to every matched player.
		/// _debuffsAdded takes the last add value, so removing for one player also allows a later
		/// add for all.
		/// </summary>
		public void EnableDeBuffs (bool add, Player owner, Player specific = null)
		{
			if (_debuffsAdded && add)
				return;
			
			if (PowerupType == EPowerupType.DEBUFF)
			{
				for (int i=0; i< GameController.Players.Count; ++i)
				{
					Player p = GameController.Players[i];
				
					if (p == Owner)
						continue;
				
					if (specific != null && specific != p)
						continue;
				
					if (!PowerupCanHit(p) && add)
						continue;
				
					if (!p.CanBeHit() && add)
						continue;
										
					if (add)
					{
						p.OnHitLocal(this, HitType, -1);
						p.ApplyDeBuff(this);
                    }
                    else
					    p.RemoveDeBuff(this);
				}
				
				_debuffsAdded = add;
			}
		}

		/// <summary>
		/// Runs once per deactivation: after the timer crosses zero it stays at or below zero.
		/// Example: a 0.001 timer with a 0.016 frame ends at -0.015, so modules finish, the visual
		/// hides, it detaches, activators are marked deactive and the GameObject disables.
		/// </summary>
		private void UpdateDeactivate()
		{		
            if (_deactivateTimer > 0.0f)
            {
                _deactivateTimer -= Time.deltaTime;
			
                if (_deactivateTimer <= 0.0f)
                {
                    for (int i = 0; i < _moduleList.Count; i++)
                    {
                        _moduleList[i].OnPowerupFinished();
                    }

                    SetRenderVisual(false);
                    SetAttached(false);

                    SetActivatorDeactive(true);

                    gameObject.SetActive(false);
                }
			}
		}
		
		public static GameObject PowerupPool { get; set; }
		
		/// <summary>
		/// Finds or creates the shared "PowerupPool" object and reparents the powerup under it.
		/// There is no duplicate check, so adding an instance twice lists it twice.
		/// </summary>
		public static void AddToPool(Powerup p)
		{
			if (!PowerupPool)
			{
				PowerupPool = GameObject.Find("PowerupPool");
				if (!PowerupPool)
				{
					PowerupPool = new GameObject();
					PowerupPool.name = "PowerupPool";
				}
			}
			
			p.transform.parent = PowerupPool.transform;
			
			Pool.Add (p);
		}

		public void OnSuicide()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
				_moduleList[i].OnSuicide();
		}

		public void OnStuck()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
				_moduleList[i].OnStuck();

		}

		public void OnStuckBreak()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
				_moduleList[i].OnStuckBreak();
		}

		/// <summary>
		/// Returns the first positive stuck value among modules, or 0 when none is stuck.
		/// </summary>
		public float IsStuck()
		{
			for (int i = 0; i < _moduleList.Count; ++i)
			{
				if (_moduleList[i].IsStuck() > 0.0f)
					return _moduleList[i].IsStuck();
			}

			return 0.0f;
		}
		
		/// <summary>
		/// Body must be set. Conversion to Vector2 drops z.
		/// </summary>
		public void ApplyVelocity(Vector3 velocity)
		{
			Body.velocity = velocity;
		}
		
		public void ApplyTorque(float t)
		{
			Body.AddTorque(t);
		}

        public int SwapSpriteLevel { get; set; }

		/// <summary>
		/// Any value of 0 or above sets SendKillTarget, and -1 or below clears it. SendKillTarget
		/// can also be set directly.
		/// </summary>
		public int KillTargetIndex
		{
			get
			{
				return _killTargetIndex;
			}
			set
			{
				_killTargetIndex = value;
				SendKillTarget = (value > -1);
			}
		}
		
		/// <summary>
		/// The first pass matches IDENTIFIER. It is skipped for identifier -1 and abandoned when
		/// the match has another ITEMID. The fallback returns the first live pooled instance with
		/// the same ITEMID, logging an error, and skips null entries. Example: identifier -1 with
		/// itemID 12 returns the first pooled item-12 powerup. No match returns null.
		/// </summary>
		public static Powerup GetInstatiatedPowerup(int itemID, int powerupIdentifier)
		{
			//loop thru every powerup and check idThisGame against identifier
			for (int i = 0; i < Pool.Count; ++i)
			{
                if (powerupIdentifier == -1)
                    break;
				
				Powerup p = Pool[i];
				if(p == null) continue;

				if (p.IDENTIFIER == powerupIdentifier)
				{
                    if (itemID != p.ITEMID)
                    {
                        Debug.LogError("IDENTIFIER ERROR-1 : revisit the system itemID " + itemID +
                            " p.ITEMID " + p.ITEMID + " idThisGame " + powerupIdentifier);
                        break;
                    }
					return p;
				}
			}
			
            //NOT IN POOL
            for (int i = 0; i < Pool.Count; ++i)
            {
                Powerup p = Pool[i];
                if (p == null)
                {
                    Debug.LogError("POWERUP WAS DELETED FROM POOL?! - when changing levels this is ok but should not happen");
                }
                else if (p.ITEMID == itemID)
                {
                    Debug.LogError("IDENTIFIER ERROR-2 : revisit the system not pooled itemID " + itemID +
                        " p.ITEMID " + p.ITEMID + " idThisGame " + powerupIdentifier);
                    return p;
                }
            }
            
            Debug.LogError("GetInstatiatedPowerup() ERROR : Someone's drunk i see. itemID " + itemID + " powerupIdentifier " + powerupIdentifier);
			
			return null;
		}

		public static int NEXT_IDENTIFIER = 0;
		
		/// <summary>
		/// -1 can never match in GetInstatiatedPowerup's first pass, because a -1 lookup skips that
		/// pass.
		/// </summary>
		public int IDENTIFIER = -1;		
	}
}
