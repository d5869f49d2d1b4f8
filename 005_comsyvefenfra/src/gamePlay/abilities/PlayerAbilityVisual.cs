/*
 * Turns the owner's buffs into a stealth alpha and a body scale. ApplyBuffs sums Stealth and
 * multiplies Size over GetBuffs(), and ResetBuffs restores full alpha and starts a one-second
 * return to size 1. UpdateRenderSize lerps the scale from the size at the last change to the
 * target over the given time, pausing a grow while something on LayerGround or LayerDeath is
 * above.
 */
using UnityEngine;
using com.syvefen.fra.powerups;

namespace com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilityVisual : PlayerAbility 
	{
		private const int LayerGround = 11;
		private const int LayerDeath = 14;

		/// <summary>
		/// Current scale, written to localScale as (size, size) on each frame it changes.
		/// </summary>
		private float _playerSize = 1.0f;

		private float _stealth;

		private float _playerSizeSource;
		private float _playerSizeTarget;
		private float _playerSizeTime;
		private float _playerSizeTimer;

		public float StealthOwn;
		public float StealthOthers;

		protected override void Awake()
		{
			_playerSizeTarget = _playerSize;
			_playerSizeTimer = 0.0f;

			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			base.Update();
			UpdateRenderSize();
		}

		private void SetRenderSize(float targetSize, float time)
		{
			_playerSizeTarget = targetSize;
			_playerSizeSource = _playerSize;
			_playerSizeTime = time;
			_playerSizeTimer = time;
		}

		/// <summary>
		/// Shrinking always proceeds. A grow is held, without advancing its timer, while an upward
		/// ray of half the target size hits ground or a death layer.
		/// </summary>
		private bool CanGrow()
		{
			if( _playerSize > _playerSizeTarget )
			{
				return true;
			}

			// Dont grow if there is no space above the player
			RaycastHit2D hit = Physics2D.Raycast( Owner.transform.position, Vector2.up, _playerSizeTarget * 0.5f, 1 << LayerGround | 1 << LayerDeath );
			if( hit && hit.collider )
			{
				return false;
			}
			return true;
		}

		public override bool IsShrunk()
		{
			return _playerSize < 1.0f;
		}

		private void UpdateRenderSize()
		{
			bool changed = false;
			
			if(_playerSizeTimer > 0.0f && CanGrow() )
			{
				_playerSizeTimer -= Time.deltaTime;
				if(_playerSizeTimer <= 0.0f)
				{
					_playerSizeTimer = 0.0f;
				}

				// A linear blend: going from 1.0 to 0.5 over 1 s, after 0.4 s t is 0.4 and the
				// size is 0.8.
				float target = _playerSizeTarget - _playerSizeSource;
				float currentTime = _playerSizeTime - _playerSizeTimer;
				float t = currentTime / _playerSizeTime;

				_playerSize = _playerSizeSource + (target * t);
				
				changed = true;
			}
			
			if(changed)
			{
				Owner.transform.localScale = new Vector3( _playerSize, _playerSize );
			}
		}
		
		private void Stealth(bool activate)
		{
			if( activate )
			{
				if( Owner == Owner.MainPlayer )
				{
					// When Owner equals Owner.MainPlayer, total stealth below 0.4 uses
					// StealthOthers and 0.4 or more uses StealthOwn; other players always get
					// StealthOthers.
					if( _stealth < 0.4 )
					{
						Owner.Spine.SetCharacterAlpha( StealthOthers );
					}
					else
					{
						Owner.Spine.SetCharacterAlpha( StealthOwn );
					}
				}
				else
				{
					Owner.Spine.SetCharacterAlpha( StealthOthers );
				}
				Owner.PlayTrail(false);
			}
			else
			{
				Owner.Spine.SetCharacterAlpha( 1.0f );
				Owner.PlayTrail(true);
			}
		}

		protected override void ResetBuffs()
		{
			if(_stealth > 0.0f)
			{
				Stealth(false);
			}

			_stealth = 0.0f;
			SetRenderSize(1.0f, 1.0f);
			
			base.ResetBuffs();
		}

		protected override void ApplyBuffs()
		{
			float size = 1.0f;
			PowerupModulePlayer[] mods = GetBuffs();
			for(int i = 0; i < mods.Length; ++i)
			{
				// _stealth adds to its previous value; ResetBuffs zeroes it.
				_stealth += mods[i].Stealth;
				size *= mods[i].Size;
			}
			
			if(_stealth > 0.0f)
			{
				Stealth(true);
			}
			
			if(Mathf.Approximately(size, 1.0f) == false)
			{
				// The combined size is kept between 0.25 and 1, so buffs can shrink the player but
				// not enlarge it; 0.4 and 0.5 give 0.2, which is clamped to 0.25.
				size = Mathf.Clamp(size, 0.25f, 1.0f);

				SetRenderSize(size, 1.0f);
			}
			
			base.ApplyBuffs();
		}
	}
}
