/*
 * Wraps the player's SpineAnimationHandler, which InitSpine finds among the player's children. It
 * forwards animation, skin, accessory, sorting and alpha calls to the handler or to its setup
 * controller. Every call first tests the handler, so before InitSpine, or on a player without a
 * handler, the calls do nothing and the getters return null, an empty string or the owner's
 * position. InitSpine also sets Owner, so it must run before any of these has an effect.
 */
using UnityEngine;
using com.syvefen.fra.model;
using com.syvefen.fra.spine;

namespace com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilitySpine : PlayerAbility 
	{
		/// <summary>
		/// Null until InitSpine runs; each method tests it through its implicit bool conversion.
		/// </summary>
		protected SpineAnimationHandler SpineAnimationHandler
		{
			get;
			set;
		}
		
		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		public void InitSpine(Player p)
		{
			// GetComponentInChildren searches the player and its children, and returns null when
			// nothing is found.
			SpineAnimationHandler = p.GetComponentInChildren<SpineAnimationHandler>();
			// Owner is assigned here, so the fallback in GetBonePosition depends on InitSpine
			// having run.
			Owner = p;
		}
		
		public void SetDeathAnimation(SpineAnimationHandler.DeathAnimationState deathState)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.SetDeathAnimation(deathState);
			}
		}

		/// <summary>
		/// Returns null without a handler, so callers must check the result.
		/// </summary>
		public Spine.Skeleton GetSkeleton()
		{
			if(SpineAnimationHandler)
			{
				return SpineAnimationHandler.GetSkeleton();
			}
			return null;
		}
		
		public void HideAllAttachments()
		{
			if(SpineAnimationHandler)
			{
				// Only the handler is tested; the setup controller it returns is used directly, as
				// in the other setup-controller calls.
				SpineAnimationHandler.GetSpineSetupController().HideAllAttachments();
			}
		}

		public void PlayArenaDangerActive()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayArenaDangerActive();
			}
		}

		/// <summary>
		/// Unlike the other forwards, this passes the event to the base class whether or not a
		/// handler exists.
		/// </summary>
		public override void OnGround(bool landed, Vector3 normal)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.OnGround(landed, normal);
			}
			base.OnGround(landed, normal);
		}

		public void PlayIdle()
		{
			if(SpineAnimationHandler)
			{
				// Always passes the fixed arguments true and false.
				SpineAnimationHandler.PlayIdle(true, false);
			}
		}

		public void PlayArenaDangerDeactive()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayArenaDangerDeactive();
			}
		}

		public void InGoal(Player p)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.InGoal( p );
			}
		}

		public void PlayPodium()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayPodium();
			}
		}

		public void PlayUseAnimation(string animation, int itemId)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayUseAnimation( animation, itemId );
			}
		}
		
		public void ShowHead()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.GetSpineSetupController().ShowHead();
			}
		}
		
		public void SetSortingLayer(string layer)
		{
			if( SpineAnimationHandler )
			{
				SpineAnimationHandler.GetSpineSetupController().SetSortingLayer(layer);
			}
		}
		
		public void ClearAvatarPowerupAnimations()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.ClearAvatarPowerupAnimations();
			}
		}
		
		public void PlayInfection(string animation)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayInfection( animation );
			}
		}
		
		public void PlayAvatarPowerupAnimation(string animation, int itemId)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayAvatarPowerupAnimation( animation, itemId );
			}
		}

		public Vector3 GetBonePosition( string bone )
		{
			if( SpineAnimationHandler )
			{
				return SpineAnimationHandler.GetSpineSetupController().GetBonePosition(bone);
			}
			// Without a handler, this falls back to the owner's position rather than a bone's.
			return Owner.transform.position;
		}

		public void SetCharacterAlpha( float alpha )
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.SetCharacterAlpha( alpha );
			}
		}

		public void PlaySlam()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlaySlam();
			}
		}

		public void PlayTrail(bool b)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayTrail(b);
			}
		}

		public void PlayArenaDeath( Player p )
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayArenaDeath( p );
			}
		}

		public Outfit GetOutfit()
		{
			if(SpineAnimationHandler)
			{
				return SpineAnimationHandler.GetSpineSetupController().GetOutfit();
			}
			return null;
		}

		public void FreezeAnimations(float duration)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.FreezeAnimations(duration);
			}
		}

		/// <summary>
		/// Write-only; a null PlayerState is passed through to the handler unchanged.
		/// </summary>
		public PlayerState? CurrentPlayerState
		{
			set
			{
				if(SpineAnimationHandler)
				{
					SpineAnimationHandler.CurrentPlayerState = value;
				}
			}
		}

		public void StartGame()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.StartGame();
			}
		}

		public void SetPlayerSpeed(float speedX, float speedY)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.SetPlayerSpeed( speedX, speedY );
			}
		}

		public void SetAccessory(AccessoriesIndecies index, int item)
		{
			if(SpineAnimationHandler)
			{
				// The third argument is fixed at -1, so callers cannot set it here.
				SpineAnimationHandler.GetSpineSetupController().SetAccessory( index, item, -1 );
			}
		}

		public void SetOrderInSortingLayer(int layer)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.GetSpineSetupController().SetOrderInSortingLayer( layer );
			}
		}

		/// <summary>
		/// Read-only; returns an empty string when there is no handler.
		/// </summary>
		public string CurrentAvatarSkin
		{
			get
			{
				if(SpineAnimationHandler)
				{
					return SpineAnimationHandler.GetSpineSetupController().CurrentAvatarSkin;
				}
				return string.Empty;
			}
		}

		public void SetOutfit(Outfit outfit)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.GetSpineSetupController().SetOutfit(outfit);
			}
		}

		public void PlayArenaDeathEnd()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayArenaDeathEnd();
			}
		}

		public void PlayRoll()
		{
			if (SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayRoll();
			}
		}

		public void PlayJump()
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayJump();
			}
		}

		/// <summary>
		/// The defaults let callers play the fall without forcing it and without naming a player.
		/// </summary>
		public void PlayFall(bool force = false, Player p = null)
		{
			if( SpineAnimationHandler )
			{
				SpineAnimationHandler.PlayFall( force, p );
			}
		}

		public void SetBaseMovementAnimation(SpineAnimationHandler.AnimationState state)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.SetBaseMovementAnimation( state );
			}
		}

		public void PlayBaseMovementAnimation(bool overriderun, Player p = null)
		{
			if(SpineAnimationHandler)
			{
				SpineAnimationHandler.PlayBaseMovementAnimation( overriderun, p );
			}
		}

		/// <summary>
		/// Only defers to the base; the wrapper keeps no per-frame state of its own.
		/// </summary>
		protected override void Update()
		{
			base.Update();
		}
	}
}
