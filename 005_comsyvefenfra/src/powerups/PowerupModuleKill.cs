/*
 * Applies a powerup's lethal effects on each module update. Unless killing is blocked until a
 * collision, it runs a fixed series of checks: corridor band, all players, roulette target,
 * touched colliders, radius, wall impact, infection timers and a one-shot target. Most of these go
 * through HitPlayer. OnTriggerEnter2D queues colliders in _updateColliders, and UpdateTouch drains
 * and clears that queue, so touch kills happen in the module update rather than inside the physics
 * callback. When Infect is positive, a hit is non-lethal and starts a per-victim timer; the real
 * hit lands when the timer runs out. Hit, kill, buff and collision callbacks flag the powerup for
 * deactivation when DestroyPowerup is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.powerups
{
    public class PowerupModuleKill:PowerupModule
    {
		/// <summary>
		/// Entries are listed in ModuleAbilities and turned into cached bools in Awake; NONE is
		/// never checked.
		/// </summary>
		public enum EKillModuleAbilities {
			NONE,
			CHECK_HIT_WALL,
			HIT_WALL_KILL_SELF,
			KILL_AFTER_COLLISION,
			KILL_TARGET,
		}
		
		/// <summary>
		/// Used by UpdateTouch when KillWhenStuck is set: the owner is skipped until the powerup
		/// has been stuck at least this many seconds.
		/// </summary>
		public float 	OwnerStuckImmuneTime = 1.0f;
		
		public bool 	KillAll;
        public bool 	DestroyPowerup;
        public bool 	KillOnCollision;
        public float 	ImmuneDistance;
        public float 	KillRadius;
		public float 	RespawnTime;
		public bool 	KillWhenStuck;
		/// <summary>
		/// With KillWhenStuck set, OnTriggerEnter2D ignores every trigger while the stuck time is
		/// at or below this value.
		/// </summary>
		public float 	StuckImmuneTime;
		public bool 	KillOnce;
		
		private bool 	_killAfterCollision;

		private bool 	_killTarget;

		public float 	KillCorridorHeight;
		public float 	Infect;
		public GameObject 	InfectEffect;
	
		public string 	InfectAnimation = string.Empty;
		public string	InfectCancelAnimation = string.Empty;
		
		/// <summary>
		/// Holds players hit by touch or corridor, and only when HitPlayer reports the hit as
		/// landed; with KillOnce set, these players are skipped afterwards.
		/// </summary>
		private	List<Player> 		_killed = new List<Player>();
		private bool 				_canHitwallkillself;
		private bool 				_checkwall;
		private bool 				_hitwallkillself;
		private List<ParticleSystem>	_infectionEffects = new List<ParticleSystem>();

		public List<EKillModuleAbilities>	ModuleAbilities = new List<EKillModuleAbilities>();
		
		protected override void Awake()
		{
			// Abilities are read once here, so changing ModuleAbilities after Awake has no effect.
			_checkwall = ModuleAbilities.Contains(EKillModuleAbilities.CHECK_HIT_WALL);
			_hitwallkillself = ModuleAbilities.Contains(EKillModuleAbilities.HIT_WALL_KILL_SELF);
			_killAfterCollision = ModuleAbilities.Contains(EKillModuleAbilities.KILL_AFTER_COLLISION);
			_killTarget = ModuleAbilities.Contains(EKillModuleAbilities.KILL_TARGET);
			
			base.Awake();
		}
		
		public override float GetRespawnTime()
		{
			return RespawnTime;
		}

		/// <summary>
		/// Hits every local player except an immune owner. The x-offset test runs only when
		/// ImmuneDistance is zero or negative. For example, with -3 a player 5 units behind the
		/// owner (d = -5) is skipped, while one 2 units behind (d = -2) is hit.
		/// </summary>
		private void UpdateKillAll()
		{
			if (KillAll)
			{
				foreach (Player p in GameController.Players)
				{
					if ((OwnerImmune)&&(Owner == p)) continue;
					
					if (ImmuneDistance <= 0.0f)
					{
						float d = p.transform.position.x - Owner.transform.position.x;

						if (d < ImmuneDistance) continue;
					}
					
					// Non-local players are skipped, so this pass only hits players controlled on
					// this client.
					if (p.IsLocalPlayer == false) continue;
					HitPlayer(p);
				}
			}
		}
		
		public override void PowerupActivate()
		{
			RouletteActivate();

			base.PowerupActivate();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
		}

		/// <summary>
		/// With a roulette, picks the target index: the first remote target if one was sent,
		/// otherwise the owner's roulette counter wrapped by the player count. For example,
		/// Roulette 7 with 3 players gives index 1.
		/// </summary>
		private void RouletteActivate()
		{
			if (Powerup.Roulette > 0)
			{
				if (Powerup.RemoteTargets != null)
				{
					Powerup.KillTargetIndex = Powerup.RemoteTargets[0];
				}
				else
				{
					Powerup.KillTargetIndex = Owner.Roulette % GameController.Players.Count;
				}
				
				// Only the owning client requests the roulette reset.
				if (Owner.IsLocalPlayer)
				{
					Owner.AbilityRequest(Player.EAbilityRequest.REQUEST_ROULETTE_RESET);
				}
			}
		}
		

		
		private void UpdateRoulette()
		{
			// A negative index means no pending target. The index is set back to -1 after one use,
			// so the roulette hit happens once.
			if (Powerup.KillTargetIndex >= 0)
			{
				Player p = GameController.Players[Powerup.KillTargetIndex];

				// Offline every target is hit here; online, only the client that controls the
				// target applies the hit.
				if ((!GameController.IsNetworkGame)||(p.IsLocalPlayer))
				{
					HitPlayer(p);
				}

				Powerup.KillTargetIndex = -1;
			}
		}

		private bool CheckKillOnce(Player p)
		{
			if ((KillOnce)&&(_killed.Contains(p))) return true;
			return false;
		}

		/// <summary>
		/// Runs only when there is no kill radius. Each queued collider that belongs to a hittable
		/// player is hit, then the queue is cleared.
		/// </summary>
		private void UpdateTouch()
		{
			if (KillRadius > 0.0f) return;
			
			if (_updateColliders.Count > 0)
			{
				for (int i = 0; i < _updateColliders.Count; i++)
				{
					Player p = _updateColliders[i].gameObject.GetComponent<Player>();
					
					if (p)
					{
						if (CheckKillOnce(p)) continue;
						if (p.CanBeHit() == false) continue;
						
						// The owner touching its own powerup counts as a suicide, unless
						// KillWhenStuck is set and the stuck time is under OwnerStuckImmuneTime.
						// For example, stuck for 0.4 s with the default 1.0 skips the owner.
						if ((p == Owner)&&(p.IsLocalPlayer))
						{
							if ((KillWhenStuck)&&(Powerup.IsStuck() < OwnerStuckImmuneTime))
							{
								continue;
							}
							
							Powerup.OnSuicide();
						}
						if (HitPlayer(p))
						{
						 	_killed.Add(p);
						}
					}
				}

				_updateColliders.Clear();
			}
		}
		
		/// <summary>
		/// Compares squared distances: with KillRadius 2, a player under 4 squared units away
		/// (under 2 units) is hit. This pass neither checks locality nor records into _killed, so
		/// it can hit the same player on every update.
		/// </summary>
		private void UpdateKillRadius()
		{
			if (KillRadius > 0.0f)
			{
				foreach (Player p in GameController.Players)
				{
					if (IsOwnerImmune(p.gameObject)) continue;
					
					float dist = (p.transform.position - Powerup.transform.position).sqrMagnitude;
				
					if(dist < (KillRadius * KillRadius))
					{
						HitPlayer(p);
					}
				}
			}
		}

		protected override void Update()
		{
			base.Update();
		}
		
		protected override void UpdateModule()
		{
			// Without an owner, immunity and wall checks have nothing to measure against, so the
			// whole module update is skipped.
			if (Owner == null) return;
			
			base.UpdateModule();
			
			UpdateKilling();
		}

		public override void Done()
		{
			base.Done();
			
			// Drops queued colliders so no touch is processed after Done.
			_updateColliders.Clear();
		}

		public override void OnPowerupDeactivate()
		{
			// Called without a player, this ends every infection before the base deactivates.
			EndInfection();
			
			base.OnPowerupDeactivate();
		}
		
		/// <summary>
		/// With KILL_AFTER_COLLISION, killing waits until the base has recorded a collision in
		/// _collisionOccured.
		/// </summary>
		private bool CanKill()
		{
			if ((_killAfterCollision)&&(_collisionOccured == false)) return false;
			
			return true;
		}
		
		private void UpdateKilling()
		{
			if (CanKill() == false) 
			{
				// Touches queued while killing is blocked are thrown away, not kept for later.
				_updateColliders.Clear();
				return;
			}

			UpdateKillCorridor();
			UpdateKillAll();
			// UpdateRoulette clears KillTargetIndex before KillFirst reads it in this same pass,
			// so reordering these calls changes which one consumes the target.
			UpdateRoulette();
			UpdateTouch();
			UpdateKillRadius();
			CheckWall();
			UpdateInfected();
			KillFirst();
		}

		private void UpdateKillCorridor()
		{
			if (KillCorridorHeight > 0.0f)
			{
				foreach (Player p in GameController.Players)
				{
					float hdiff = p.transform.position.y - Powerup.transform.position.y;
					
					// A player is inside the corridor when the vertical gap between centres is at
					// most half the corridor height plus half the player's height. For example, a
					// corridor of 4 and a player height of 2 allow a gap of 3.
					if (Mathf.Abs(hdiff) > ((KillCorridorHeight * 0.5f) + (p.GetHeight() * 0.5f))) continue;
					if ((OwnerImmune)&&(Owner == p)) continue;
					if (CheckKillOnce(p)) continue;

					// Unlike UpdateKillAll, this x-offset test needs a strictly negative
					// ImmuneDistance.
					if (ImmuneDistance < 0.0f)
					{
						float d = p.transform.position.x - Owner.transform.position.x;

						if (d < ImmuneDistance) continue;
					}
				
					if (p.IsLocalPlayer == false) continue;
					

					if (HitPlayer(p))
					{
						_killed.Add(p);
					}
				}
			}
		}

		/// <summary>
		/// Hits the current target if there is one, then clears _killTarget, so it acts only on the
		/// first pass that gets this far.
		/// </summary>
		private void KillFirst()
		{
			if (_killTarget)
			{
				if (Powerup.KillTargetIndex >= 0)
				{
					if (HitPlayer(GameController.Players[Powerup.KillTargetIndex]))
					{
					}
				}

				_killTarget = false;
			}
		}

		/// <summary>
		/// _infected and _infectedTimers are parallel lists indexed together; entries are only
		/// added, never removed.
		/// </summary>
		private List<Player>		_infected = new List<Player>();
		private List<float> 		_infectedTimers = new List<float>();

		private void UpdateInfected()
		{
			for (int i = 0; i < _infected.Count; i++)
			{
				if (_infected[i])
				{
					// A timer at zero or below is finished or cancelled and is skipped. When it
					// crosses zero, the real hit type lands, so Infect 3 strikes about 3 s after
					// infection.
					if (_infectedTimers[i] > 0.0f)
					{
						_infectedTimers[i] -= Time.deltaTime;

						if (_infectedTimers[i] <= 0.0f)
						{
							_infected[i].OnHitLocal(Powerup, Powerup.HitType);
							EndInfection(_infected[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true whenever infection is on, including for a player already infected, whose
		/// timer is not restarted.
		/// </summary>
		private bool StartInfection(Player p)
		{
			if (Infect > 0.0f)
			{
				if (_infected.Contains(p)) return true;
				
				TriggerEffect(EffectModule.TriggerType.OnInfected, p.gameObject);
				_infected.Add(p);
				_infectedTimers.Add(Infect);

				GameObject go = GameObject.Instantiate(InfectEffect);
				
				if (go)
				{
					go.SetActive(true);

					ParticleSystem ps = go.GetComponent<ParticleSystem>();
				
					if (ps)
					{
						ps.Play();
					} 
					
					go.transform.localScale = Vector3.one;
					go.transform.position = p.Spine.GetBonePosition("head_mid");
					// SetParent keeps the world position by default, so the effect stays at the
					// head and then follows the victim.
					go.transform.SetParent(p.transform);

					_infectionEffects.Add(ps);
				}

				if (string.IsNullOrEmpty(InfectAnimation) == false)
				{
					p.Spine.PlayInfection(InfectAnimation);
				}
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// With infection, the hit is forced non-lethal and always reported as landed. Otherwise
		/// the result is whatever OnHitLocal returns.
		/// </summary>
		private bool HitPlayer(Player p)
		{
			if (Infect > 0.0f)
			{
				p.OnHitLocal(Powerup, PlayerHitMessage.HitType.NON_LETHAL);
				return true;
			}
			
			return p.OnHitLocal(Powerup, Powerup.HitType);
		}
		
		/// <summary>
		/// With a player, zeroes that victim's timer so UpdateInfected stops counting. With null,
		/// timers are left as they are, but every playing effect stops. The cancel animation plays
		/// only where an effect was still playing.
		/// </summary>
		private void EndInfection(Player p = null)
		{
			for (int i = 0; i < _infected.Count; i++)
			{
				if ((p == null)||(_infected[i] == p))
				{
					if (p != null) _infectedTimers[i] = 0.0f;

					if ((_infectionEffects[i])&&(_infectionEffects[i].isPlaying))
					{
						// Detaching first lets the particles fade in place instead of moving with
						// the victim.
						_infectionEffects[i].transform.SetParent(null);
						_infectionEffects[i].Stop();

						if ((_infected[i])&&(string.IsNullOrEmpty(InfectCancelAnimation) == false))
						{
							_infected[i].Spine.PlayInfection(InfectCancelAnimation);
						}
					}
				}
			} 
		}
		
		public override void OnRaceFinished(Player p)
		{
			EndInfection(p);
			
			base.OnRaceFinished(p);
		}
		
		public override void OnRemoteKill(Player owner, Player victim)
		{
			// Zeroing the victim's timer keeps UpdateInfected from applying another hit.
			EndInfection(victim);

			base.OnRemoteKill(owner, victim);
			
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
		}
		
		public override void OnLocalKill(Player owner, Player victim)
		{
			base.OnLocalKill(owner, victim);
			
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
		}
		
		
		
		public override void OnLocalHit(Player killer, Player victim)
		{
			// Infection starts only from local hits; OnRemoteHit does not start it.
			StartInfection(victim);

			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
			
			base.OnLocalHit(killer, victim);
		}
		
		public override void OnRemoteHit(Player killer, Player victim)
		{
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}

			base.OnRemoteHit(killer, victim);
		}
		
		public override void OnTriggerEnter2D(Collider2D c)
		{
			if ((KillWhenStuck)&&(Powerup.IsStuck() <= StuckImmuneTime)) return;
		
			base.OnTriggerEnter2D(c);

			if (IsActive)
			{
				Player other = c.gameObject.GetComponent<Player>();
				if (other)
				{
					// An immune owner is never queued; other colliders, including non-players, are
					// queued and filtered in UpdateTouch.
					if (IsOwnerImmune(other.gameObject))
					{
						return;
					}
				}
				
				_updateColliders.Add(c);
				
			}
		}
		
		public override void OnTriggerExit2D(Collider2D c)
		{
			base.OnTriggerExit2D(c);
		}
		
		public override void OnBuffHit()
		{
			base.OnBuffHit();
			
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
		}
		
		public override void OnBuffDeflect()
		{
			base.OnBuffDeflect();
			
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
		}
		
		private bool OwnerIsSlamming()
		{
			return (Owner.StartedSlamming() || Owner.IsSlamming(false));
		}

		/// <summary>
		/// Arms self-kill once the owner moves right faster than 2 units/s, and disarms it while
		/// the owner is invulnerable. When armed and not slamming, an x speed under 0.1 counts as a
		/// wall hit, and the owner is hit if HIT_WALL_KILL_SELF is set.
		/// </summary>
		private void CheckWall()
		{
			if (_checkwall)
			{
				if(Owner.Velocity.x > 2.0f)
				{
					_canHitwallkillself = true;
				}

				if(Owner.Invulnerable == true)
				{
					_canHitwallkillself = false;
				}

				if(_canHitwallkillself == true)
				{	
					if(OwnerIsSlamming() == false)
					{
						bool hitwall = Owner.Velocity.x < 0.1f;
						if(hitwall == true)
						{
							if(_hitwallkillself == true)
							{
								HitPlayer(Owner);
							}
						}
					}
				}
			}
		}
		
		public override void PlayerOnCollisionEnter2D(Collision2D collision)
		{
			// A slam collision hits the owner only after CheckWall has armed the flag.
			if (OwnerIsSlamming() == true)
			{
				if (_canHitwallkillself)
				{
					HitPlayer(Owner);
				}
			}
		}
		
		public override void OnCollisionEnter2D(Collision2D c)
		{
			base.OnCollisionEnter2D(c);

			if (KillOnCollision)
			{
				// Runs the whole kill series at once inside the physics callback, in addition to
				// the regular update.
				UpdateKilling();
			}
			
			if (DestroyPowerup)
			{
				Powerup.FlagDeactivate = true;
			}
		}
	}
}
