/*
 * Plays a player's hit and death visuals caused by powerups or killing level objects. Kill and Hit
 * look up the cause and pass its configured animation to PlayDeathAnimation. A kill marks the
 * spine as dead and spawns a pooled afterlife object. A non-kill hit spawns the powerup's avatar
 * hit object. A per-animation switch then triggers controller effects, screen flashes or a freeze.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.scenes;
using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using com.syvefen.fra.powerups;
using UnityEngine.UI;
using com.syvefen.fra.spine;
using com.syvefen.fra.gamePlay.objects;
namespace com.syvefen.fra.gamePlay.abilities {
	public class PlayerAbilityAnimation : PlayerAbility {
		BloodSplatter _bloodSplatter = null;
		public GameObject AfterlifePrefab;

		protected override void Awake() {
			base.Awake();

		}

		protected override void Start() {
			// Looked up once by scene path. The field stays null if the object is absent.
			GameObject bloodScreen = GameObject.Find("Canvas/Anchor/BloodScreen");

			if(bloodScreen) {
				_bloodSplatter = bloodScreen.GetComponent<BloodSplatter>();
			}

			base.Start();
        }

		protected override void Update() {
			base.Update();
        }

		PlayerHitObject _avatarHitObject = null;

		/// <summary>
		/// The hit object lives for the powerup's remaining lifetime; for example, MaxLifetime 5
		/// and LifeTime 2 give 3. Only the most recently created one is kept in the field.
		/// </summary>
		void CreateAvatarHitObject(Powerup p) {
			if (p && p.AvatarHitObject) {
				GameObject avatarGo = Instantiate(p.AvatarHitObject);
				if (avatarGo) {
					_avatarHitObject = avatarGo.GetComponent<PlayerHitObject>() as PlayerHitObject;
					if (_avatarHitObject) {
						_avatarHitObject.gameObject.SetActive (true);
						_avatarHitObject.Player = Owner;
						_avatarHitObject.Lifetime = p.MaxLifetime - p.LifeTime;

					}
				}
			}
		}

		/// <summary>
		/// Reuses the first pooled afterlife flagged Ready, and only instantiates a new one from
		/// the prefab when none is free.
		/// </summary>
		Afterlife GetAfterlife() {
			for (int i = 0; i < Afterlife.Pool.Count; ++i) {
				if (Afterlife.Pool [i].Ready) {
					return Afterlife.Pool [i];
				}
			}
			GameObject go = (GameObject)Instantiate (AfterlifePrefab);
			return go.GetComponent<Afterlife>();
		}

		/// <summary>
		/// Without AfterlifePrefab no afterlife is created. Otherwise the afterlife is parented
		/// under Heaven, and its spectre and tombstone are registered as gibs for the EXPLODE and
		/// ANVIL animations respectively.
		/// </summary>
		public override void CreateAfterlife(Vector3? overridePosition, DeathAnimation anim = DeathAnimation.NONE) {
			
			if (AfterlifePrefab) {
				Afterlife a = GetAfterlife();
				a.InitAfterlife(Owner, overridePosition, anim);
				a.gameObject.transform.SetParent (Afterlife.Heaven.transform);

				CoolMoments.Get ().AddGib (Owner, DeathAnimation.EXPLODE, a.Spectre);
				CoolMoments.Get ().AddGib (Owner, DeathAnimation.ANVIL, a.Tombstone);
					
			}
		}

		//kill using a powerup agains other players
		public override void PlayDeathAnimation(DeathAnimation anim, bool kill, Powerup powerup) {
			if (!Owner) {
				Debug.LogWarning ("Wheres ma owner yo?");
				return;
			}
			if (!DeathAnimationController.Instance) {
				Debug.LogWarning ("wheres the DeathAnimationController controller?");
				return;
			}

			// On a kill the afterlife is created at its default position, since the override
			// position is null.
			if (kill) {
				Owner.Spine.SetDeathAnimation (SpineAnimationHandler.DeathAnimationState.DEAD);
				
			}


			if (!kill) {
				CreateAvatarHitObject (powerup);
			} 
			

			if (kill) {
				CreateAfterlife (null, anim);
			}

			// Several cases are listed only to avoid the default log; they add no effect beyond
			// the kill or hit handling above.
			switch (anim) {
			case DeathAnimation.NONE:
			case DeathAnimation.LOSEHEAD:
				break;
			case DeathAnimation.BEAM:
				DeathAnimationController.Instance.DeathByBeam (Owner, Vector3.zero);
				break;
			case DeathAnimation.SPLIT:
				DeathAnimationController.Instance.DeathBySawblade (Owner, Vector3.zero);
				break;
			case DeathAnimation.HEADSHOT:
				break;
			case DeathAnimation.EXPLODE:
				break;

			case DeathAnimation.SHRINK:
				Flash (anim);
				break;
			case DeathAnimation.ANVIL:
				break;
			case DeathAnimation.BURNING:
				DeathAnimationController.Instance.DeathByBurning (Owner);
				break;
			case DeathAnimation.HITWALL:
				DeathAnimationController.Instance.DeathByHitWall (Owner);
				break;
			case DeathAnimation.BEES:
				break;
			case DeathAnimation.HEADSTUCKINROOF:
				break;
			case DeathAnimation.ELECTRECUTE:
				Flash (anim);
				DeathAnimationController.Instance.DeathByElectrocution (Owner);
				break;

			case DeathAnimation.ELECTROCUTE_TRAP:
				// With a null powerup, as passed by a level-object kill, no trap effect plays.
				if (powerup) {
					DeathAnimationController.Instance.DeathByElectrocutionTrap (Owner, powerup.GetAvatarAnimationDurationRemaining ());

				}
				break;
			case DeathAnimation.FREEZE:
				Flash (anim);
				if (powerup) {
					// Freezes for the powerup's remaining lifetime, or for 3 seconds when no
					// powerup is given.
					Owner.Freeze (powerup.MaxLifetime - powerup.LifeTime, false);
				} else {
					Owner.Freeze (3.0f, false);
				}
				break;
			default:
				Debug.Log("deathanimation type unsupporetred " + anim);
				break;
			}

		}

		/// <summary>
		/// Flashes the screen half-transparent white for electrocution and freezing, or magenta for
		/// shrinking. Other animations get no flash.
		/// </summary>
		void Flash(DeathAnimation anim) {
			switch (anim) {
			case DeathAnimation.ELECTRECUTE:
			case DeathAnimation.FREEZE:
				{
					Color c = Color.white;
					c.a = 0.5f;
					ScreenOverlay.Start (c, 0.1f, 0.1f, 0.1f);
				}
				break;
			case DeathAnimation.SHRINK:
				{
					Color c = Color.magenta;
					c.a = 0.5f;
					ScreenOverlay.Start (c, 0.1f, 0.1f, 0.1f);
				}
				break;
			};
		}
		public override void OnRespawn() {
		}

		/// <summary>
		/// Level-object killers and powerups are looked up separately. A level-object kill passes
		/// no powerup, and a powerup that can no longer be found silently produces no animation.
		/// </summary>
		public override void Kill(int powerupType, int powerupID, int powerupOwner, bool remote) {
			if (KillingLevelObject.IsKillingLevelObject (powerupType)) {
				KillingLevelObject killer = KillingLevelObject.GetKillingLevelObject (powerupID);
				if (killer) {
					DeathAnimation anim = killer.AvatarKillAnimation;
					PlayDeathAnimation (anim, true, null);
				} else {
					Debug.LogError ("KillingLevelObject missing!!");
				}
			} else {

				Powerup p = Powerup.GetInstatiatedPowerup (powerupType, powerupID);
				if (p) {
					DeathAnimation anim = p.AvatarKillAnimation;
					PlayDeathAnimation (anim, true, p);
				}
			}
		}

		public override void Hit(int powerupType, int powerupID, int powerupOwner, bool remote) {
			Powerup p = Powerup.GetInstatiatedPowerup (powerupType, powerupID);
			if (p) {
				DeathAnimation anim = p.AvatarHitAnimation;
				PlayDeathAnimation (anim, false, p);
			}
		}
	
	}
}
