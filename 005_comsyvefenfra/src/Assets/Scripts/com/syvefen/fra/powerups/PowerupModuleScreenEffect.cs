/*
 * Shows a screen-effect object on the local main player while they are hit, and on activation hits
 * other players through `OnHitLocal`. Activation walks `GameController.Players` and hits each
 * player other than the owner who passes the `ImmuneDistance` check. `OnLocalHit` turns the effect
 * on only for a living, unfinished main player. `Awake`, `PowerupActivate`, `OnPowerupDeactivate`,
 * `Done`, and race finish or death of the main player turn it off.
 */
using UnityEngine;
using com.syvefen.fra.audio;
using com.syvefen.fra.gamePlay;

namespace Assets.Scripts.com.syvefen.fra.powerups
{
	public class PowerupModuleScreenEffect : global::com.syvefen.fra.powerups.PowerupModule
	{
		/// <summary>
		/// Zero turns off the distance check.
		/// </summary>
		public float ImmuneDistance = 0;
		public GameObject ScreenEffect=null;
		protected override void Awake()
		{
			if (ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}
			base.Awake();
		}
		
		protected override void OnActivate()
		{
			
			base.OnActivate();
			
			for (int i = 0; i < GameController.Players.Count; i++)
			{
				Player p = GameController.Players[i];
				
				// When `OwnerImmune` is false, this loop hits nobody.
				if (OwnerImmune && Powerup.Owner != p)
				{
					float dist = p.transform.position.x - Owner.transform.position.x;
					// `dist` is the player's x minus the owner's x. With `ImmuneDistance` 5 and
					// the owner at x=10, a player at 12 (dist 2) is spared, while one at 20 (dist
					// 10) is hit.
					if (Mathf.Approximately(ImmuneDistance,0) || dist>ImmuneDistance  )
					p.OnHitLocal(Powerup,Powerup.HitType,Owner.PlayerIdentity);
				}
			}
		}
		
		public override void OnRaceFinished(Player p)
		{
			if (p == GameController.MainPlayer && ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}
			base.OnRaceFinished(p);
		}
		
		public override void OnPlayerKilled(Player p)
		{
			if (p == GameController.MainPlayer && ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}
		}
		
		public override void OnLocalHit(Player killer, Player victim)
		{
			if (victim.MainPlayer && victim.Alive && !victim.IsFinished && ScreenEffect)
			{
				ScreenEffect.SetActive(true);	
			}
			base.OnLocalHit(killer, victim);
		}
		
		public override void PowerupActivate()
		{
			if (ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}
			
			base.PowerupActivate();
		}
		
		public override void OnPowerupDeactivate()
		{
			if (ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}
			
			base.OnPowerupDeactivate();
		}

		public override void Done()
		{
			if (ScreenEffect)
			{
				ScreenEffect.SetActive(false);
			}

			base.Done();
		}
	}

}
