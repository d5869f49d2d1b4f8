/*
 * Base component for a player's abilities, made of virtual hooks that mostly do nothing and that
 * subclasses override. Owner must be assigned before use. Update calls UpdateBuffs, which watches
 * the owner's active buff and has subclasses reset and reapply their buff effects whenever that
 * buff appears, changes or ends. Helpers let subclasses decide whether raycasts are worth doing,
 * collect buff and debuff player modules, and play reusable particle effects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.scenes;
using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using com.syvefen.fra.powerups;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.syvefen.fra.spine;
using com.syvefen.fra.gamePlay.ai;
 
namespace com.syvefen.fra.gamePlay.abilities {
	public class PlayerAbility : MonoBehaviour {
		/// <summary>
		/// Alias of the player's ground mask for raycasts in subclasses.
		/// </summary>
		protected const int GROUND_LAYERMASK = Player.GROUND_MASK;

		public Player Owner {
			get;
			set;
		}

		/// <summary>
		/// Identifier of the buff last applied, or -1 when none is applied.
		/// </summary>
		int _lastActiveBuff = -1;

		protected virtual void Awake() {
		}

		protected virtual void Start() {
		}

		protected virtual void Update() {
			UpdateBuffs ();
		}

		protected virtual void FixedUpdate() {
		}

		public virtual void OnPlayerKilled() {
		}

		/// <summary>
		/// Defaults when a subclass does not override: height 1, rolling, accelerating and jumping
		/// allowed, slamming not allowed, Request returns 0, and GetGhostMaxSpeed returns -1.
		/// </summary>
		public virtual float GetHeight() { return 1; }

		//kill using a powerup agains other players
		public virtual void PlayDeathAnimation(DeathAnimation anim, bool kill, Powerup powerup) {
		}

		public virtual void OnRespawn() {
		}

		//public methods

		public virtual void Up() {
		}

		public virtual void Down() {
		}

		public virtual void OnJump() {
		}

		public virtual bool AddPowerup(List<int> powerUpsEquipped) {
			return false;
		}

		public virtual void SlamRemote() {
		}
		public virtual void StopSlam() {
		}

		public virtual void JumpRemote() {
		}

		public virtual void RollRemote() {
		}
			
		public virtual Powerup GetPowerupPrefab(int itemID) {
			return null;
		}

		public virtual void UsePowerup(int powerUpId, int identifier, bool repeat=false, List<int> targets = null) {
		}

		public virtual void Stop(float duration = 0, bool hold = false, bool dontstop = false) {
		}
		public virtual int Request(Player.EAbilityRequest abilityRequest, float f = 0) {
			return 0;
		}

		public virtual bool CanSlam() {
			return false;
		}

		public virtual bool CanRoll() {
			return true;
		}

		public virtual bool CanAccelerate() {
			return true;
		}

		public virtual bool StartedSlamming() {
			return false;
		}
		public virtual bool IsSlamming(bool stickyCheck = false) {
			return false;
		}

		public virtual float RollingTime() {
			return 0;
		}

		public virtual bool CanJump() {
			return true;
		}

		public virtual void OnCollisionStay2D(Collision2D collision) {
		}

		public virtual void Hit(int powerupType, int powerupID, int powerupOwner, bool remote) {
		}

		public virtual void Kill(int powerupType, int powerupID, int powerupOwner, bool remote) {
		}
		

		public virtual void OnCollisionEnter2D(Collision2D collision) {
		}

		public virtual void OnTriggerEnter2D(Collider2D collision) {
		}

		public virtual void OnPickupPowerupMessage(int senderId, int powerupId) {
		}

		public virtual void OnTriggerExit2D(Collider2D collision) {
		}

		protected virtual void ResetBuffs() {
		}

		protected virtual void ApplyBuffs() {
		}
			
		public virtual bool IsShrunk() {
			return false;
		}

		/// <summary>
		/// Raycasts are needed for the local player, or for another player whose renderer is
		/// currently visible on a camera.
		/// </summary>
		protected bool IsRaytraceNecessary() {
			if(Owner.IsLocalPlayer) {
				return true;
			}

			if (Owner.Renderer && Owner.Renderer.isVisible) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// The particle system is created from the prefab on first use and stored in the caller's
		/// ref field for reuse. Each call reorients it to the normal, moves it half a unit below
		/// this object and plays it. Nothing happens when the owner is dead.
		/// </summary>
		protected void PlayEffect(GameObject prefab, ref ParticleSystem ps, Vector3 normal) {
			if (!Owner.Alive) return;

			if (prefab) {
				if (!ps) {
					ps = ((GameObject)Instantiate( prefab )).GetComponent<ParticleSystem>();
				}

				if (ps) {
					ps.transform.forward = normal;
					ps.transform.position = transform.position - Vector3.up / 2.0f;
					ps.Play();
					
				}
			}
		}

		public virtual void OnRaceFinished() {
			// Buffs are only reset here. UpdateBuffs returns early for finished players, so
			// nothing is reapplied afterwards.
			ResetBuffs ();
		}

		/// <summary>
		/// Trace: with _lastActiveBuff -1, buff 7 appears, so ApplyBuffs runs and it becomes 7.
		/// Buff 9 replaces it, so a reset plus reapply runs and it becomes 9. The buff ends, so a
		/// reset plus reapply runs and it becomes -1. While the same buff stays active, nothing
		/// runs.
		/// </summary>
		protected void UpdateBuffs() {
			if (!Owner) return;

			if (Owner.IsFinished) {
				return;
			}
			
			if (Owner.ActiveBuff) {
				if (_lastActiveBuff > -1 && _lastActiveBuff != Owner.ActiveBuff.IDENTIFIER) {
					ResetRestartBuffs();

					_lastActiveBuff = -1;
					_lastActiveBuff = Owner.ActiveBuff.IDENTIFIER;
				} else if (_lastActiveBuff == -1) {
					ApplyBuffs ();
					_lastActiveBuff = Owner.ActiveBuff.IDENTIFIER;
				}
			} else if (_lastActiveBuff > -1) {
				ResetRestartBuffs();
				_lastActiveBuff = -1;
			}
		}

		/// <summary>
		/// Resetting before applying lets subclasses rebuild effects from the current buff state
		/// instead of stacking them.
		/// </summary>
		void ResetRestartBuffs() {

			ResetBuffs();
			ApplyBuffs();
			
		}

		/// <summary>
		/// Modules from the active buff come first, then those of each debuff in list order. The
		/// result is a new array that is empty when there are none.
		/// </summary>
		protected PowerupModulePlayer[] GetBuffs() {
			List<PowerupModulePlayer> modules = new List<PowerupModulePlayer> ();

			if (Owner.ActiveBuff) {
				modules.AddRange ( Owner.ActiveBuff.GetPlayerModules () );
			}

			for (int i = 0; i < Owner.ActiveDeBuffs.Count; i++) {
				modules.AddRange (Owner.ActiveDeBuffs[i].GetPlayerModules ());
			}

			return modules.ToArray ();
		}

		/// <summary>
		/// The powerup and the add flag are not used. Any debuff change just triggers a full reset
		/// and reapply, except for finished players.
		/// </summary>
		public void OnDebuff(Powerup p, bool add) {

			if (Owner.IsFinished) {
				return;
			}
			
			ResetRestartBuffs ();
		}

		public virtual void OnPowerupUsedOn(int powerupType, int powerupId, int powerupOwner, Player player) {
		}
		public virtual void HideIndicator() {
		}
		public virtual void OnTouchWater() {
		}

		public virtual void OnUnTouchWater() {
		}

		public virtual void OnGround(bool landed, Vector3 normal) {}

		public virtual void OnEnterSwim() {
		}

		public virtual void OnExitSwim() {
		}
		
		public virtual void AddAttachment(string location, string attachment, Powerup p) {
		}
		
		public virtual void RemoveAttachment(string location, Powerup p) {
		}

		public virtual float GetGhostMaxSpeed() {
			return -1;
		}

		public virtual void CreateAfterlife(Vector3? overridePosition, DeathAnimation anim = DeathAnimation.NONE) {
		}

	}
}
