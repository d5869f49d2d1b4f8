/*
 * Applies powerup effects that act on players. On activation it records the collider radius and
 * picks a teleport destination. On each update it performs a pending teleport once and runs the
 * catch pass. A caught player is frozen, given heavy drag and ghosted, with caught time tracked
 * per player in _catchTimeList, which Awake sizes to the player count. The speed, jump, gravity,
 * size, stealth and float fields are not read here.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.powerups
{
    public class PowerupModulePlayer:PowerupModule
	{
		public float	FloatDistance;
		public float	FloatStrength;
		public int		FloatJumps;

		public float 	MaxSpeedMultiplier = 1.0f;
		public float 	AccellerationMultiplier = 1.0f;
		public float 	JumpForceMultiplier = 1.0f;
		public float 	GravityModifier;
		public float 	Teleport;
		public float	Size = 1.0f;
		public float 	Stealth;
		public float 	Catch;
		public float 	ImmuneDistance;
		
		private float 				_colliderRadius;
		private Vector3 			_teleport;
		
		private	List<float> 		_catchTimeList;

		protected override void Awake()
		{
			if (Catch > 0.0f)
			{
				// Sized from the player count at Awake; both the loop index and PlayerIdentity are
				// used to index it later.
				_catchTimeList = new List<float>(GameController.Players.Count);

				for (int i = 0; i < GameController.Players.Count; i++)
				{
					_catchTimeList.Add(0.0f);
				}
			}
			
			base.Awake();
		}
		
		protected override void UpdateModule()
        {
			UpdateTeleport();
			UpdateCaught();
			
			base.UpdateModule();
        }
		
		private void ApplyCaught(Player p)
		{
			// Indexed by PlayerIdentity, while UpdateCaught uses list position, so the two must
			// match.
			_catchTimeList[p.PlayerIdentity] += Time.deltaTime;
			p.Freeze(0.1f, true);
			p.Drag = 10000;
			p.ForcePlayerToGhost();
		}

		/// <summary>
		/// A player whose catch time has reached Duration is finished. A caught player is held
		/// while the time caught so far is below the avatar animation time left. An uncaught player
		/// within Catch distance is hit, and the hit callbacks start the catch.
		/// </summary>
		protected void UpdateCaught()
		{
			if (Catch > 0.0f)
			{
				for (int i = 0; i < GameController.Players.Count; i++)
				{
					Player p = GameController.Players[i];

					if (_catchTimeList[i] >= Duration) continue;
					
					if ((_catchTimeList[i] > 0f)&&(_catchTimeList[i] < Powerup.GetAvatarAnimationDurationRemaining()))
					{
						ApplyCaught(p);
						continue;
					}
					
					if (IsOwnerImmune(p.gameObject)) continue;
					if (p.CanBeHit() == false) continue;

					float distance = (p.transform.position - transform.position).sqrMagnitude;
						
					if ((Mathf.Approximately(_catchTimeList[i], 0.0f))&&(distance < (Catch * Catch)))
					{
						if((p.ActiveBuff)&&(p.ActiveBuff.IsDefensive))
						{
							// A defensive buff sets the time to Duration so this player is never
							// tried again, but the hit still goes out.
							_catchTimeList[i] = Duration;
						}
						
						p.OnHitLocal(Powerup, Powerup.HitType);
					}
				}
			}
		}
		
		public override void OnRemoteHit(Player owner, Player victim)
		{
			if (Catch > 0.0f)
			{
				ApplyCaught(victim);
			}
			
			base.OnRemoteHit(owner, victim);
		}

		public override void OnLocalHit(Player killer, Player victim)
		{
			if (Catch > 0.0f)
			{
				ApplyCaught(victim);
			}
			
			base.OnLocalHit(killer, victim);
		}
		
		protected override void OnActivate()
		{
			Powerup.EnableDeBuffs(true, Owner);
			
			base.OnActivate();
		}

		public override bool PowerupCanHit(Player p)
		{
			// A negative ImmuneDistance spares players further behind the owner along x; for
			// example, -2 spares a player at d = -3.
			if ((ImmuneDistance < 0.0f)&&(p)&&(Owner))
			{
				float d = p.transform.position.x - Owner.transform.position.x;

				if (d < ImmuneDistance) return false;
			}
			
			return base.PowerupCanHit(p);
			
		}
		
        private void UpdateTeleport()
        {
	        // Teleport serves as the stop duration and as a one-shot flag, and is zeroed after
	        // use.
	        if (Teleport <= 0) return;
			
	        Owner.Velocity = Vector2.zero;
			Owner.TeleportPosition = _teleport;
			Owner.Stop(Teleport, true);
			Teleport = 0;
        }
		
		/// <summary>
		/// Picks the player with the smallest x among those ahead of the owner, or keeps the
		/// owner's position when none is found.
		/// </summary>
		private Vector3 GetTeleportPosition()
		{
			Vector3 pos = Owner.transform.position;
			float x = 0;
			int index = -1;
			
			for(int i = 0; i < GameController.Players.Count;i++)
			{
				Player p = GameController.Players[i];
				
				if(p)
				{
					if(p == Owner) continue;

					if (p.transform.position.x > Owner.transform.position.x) 
					{
						if((x <= 0 ||(p.transform.position.x < x)))
						{
							index = i;
							x = p.transform.position.x;
						}
					}
				}
			}
			
			if(index >= 0)
			{
				pos = GameController.Players[index].transform.position;
			}
			
			return pos;
		}
		
	
        public override void PowerupActivate()
        {
			CircleCollider2D col = Powerup.gameObject.GetComponent<CircleCollider2D>();
			
			if(col)
			{
				_colliderRadius = col.radius;
			}

			// The destination is fixed here; UpdateTeleport uses this stored value, not later
			// positions.
			_teleport = GetTeleportPosition();
			
			base.PowerupActivate();
		}
		
		public override void OnPowerupDeactivate()
		{
			base.OnPowerupDeactivate();
		}

        public override void OnTriggerEnter2D(Collider2D c)
		{
			base.OnTriggerEnter2D(c);
		}
		
		public override void OnTriggerExit2D(Collider2D c)
		{
			base.OnTriggerExit2D(c);
		}
    }
}
