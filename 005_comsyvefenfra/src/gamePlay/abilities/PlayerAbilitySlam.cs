/*
 * Runs a per-frame slam state machine for one player. Slam or SlamRemote enters PRESLAM, which
 * after PreSlamTime sets a downward velocity and moves to SLAMMING. StopSlam only raises a flag,
 * which UpdateStopSlam turns into POSTSLAM; timers then step through COOLDOWN back to READY. While
 * slamming, upward velocity is pinned to the start speed and gravity is added each frame, except
 * in a VolcanoAirflow area, where gravity is dropped and horizontal speed is kept. Collisions end
 * the slam when a short downward ray finds LayerGround with an upward normal; LayerDeath contacts
 * keep it going.
 */
using UnityEngine;
using System.Collections.Generic;

using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.spine;

namespace com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilitySlam : PlayerAbility 
	{
		/// <summary>
		/// The slam cycles READY, PRESLAM, SLAMMING, POSTSLAM, COOLDOWN, then READY again; only
		/// SetState changes it, and SetState loads _timer for the states that have a duration.
		/// </summary>
		private enum ESlamState
		{
			READY = 0,
			PRESLAM = 1,
			SLAMMING = 2,
			POSTSLAM = 3,
			COOLDOWN = 4
		}

		/// <summary>
		/// These layer indices are used both in the ray mask in SlamCollision and in comparisons
		/// with collision.gameObject.layer.
		/// </summary>
		private const int LayerGround = 11;
		private const int LayerDeath = 14;

		public float PreSlamTime = 0.1f;
		public float PostSlamTime;
		public float SlamCooldown = 0.1f;

		public float MinSlamAirTime = 0.25f;

		public float StartSlamSpeed = -12.0f;
		public float StartSlamSpeedAirflow = -12.0f;

		/// <summary>
		/// CanSlam allows a slam once the ground ray is longer than this; half of it (0.75) is
		/// enough while the player is still rising.
		/// </summary>
		private float PlayerRollSlamDistanceTrigger = 1.5f;

		/// <summary>
		/// Starts as READY, the enum's zero value, so Slam works without any setup.
		/// </summary>
		private ESlamState State;

		private float _timer;

		private Vector2 _continuingSlamForce = Vector2.zero;
		private Vector2 _initialSlamVelocity = Vector2.zero;

		/// <summary>
		/// Seconds spent moving up or level while SLAMMING; it is reset in PRESLAM and whenever
		/// velocity.y goes negative.
		/// </summary>
		private float _stopSlamTimer;

		/// <summary>
		/// Set by StopSlam and consumed by UpdateStopSlam; while it is set, Slamming does nothing
		/// and IsSlamming(false) is false.
		/// </summary>
		private bool _stopSlam;

		protected override void Awake()
		{
			_continuingSlamForce = Physics2D.gravity;
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		private void UpdateSlam()
		{
			_timer -= Time.deltaTime;

			// Both vectors are rebuilt every frame, so a change of area effect or of
			// StartSlamSpeed applies at once.
			_continuingSlamForce = Physics2D.gravity;
			_initialSlamVelocity = new Vector2(0.0f, StartSlamSpeed);

			bool mustStopPlayer = true;

			// In VolcanoAirflow the player keeps horizontal speed, gets no added gravity and uses
			// StartSlamSpeedAirflow, and PRESLAM does not call Owner.Stop.
			if( (Owner.LevelMechanicControl) && 
				Owner.LevelMechanicControl.CurrentEffectType == LevelAreaEffect.VolcanoAirflow )
			{
				mustStopPlayer = false;
				_continuingSlamForce.x = 0.0f;
				_continuingSlamForce.y = 0.0f;

				_initialSlamVelocity.x = Owner.Velocity.x;
				_initialSlamVelocity.y = StartSlamSpeedAirflow;
			}

			switch(State)
			{
				case ESlamState.PRESLAM:
				{
					_stopSlamTimer = 0.0f;

					if(mustStopPlayer)
					{
						Owner.Stop(0.1f, false, false);
					}
					
					// With PreSlamTime 0.1, this fires on the first frame after 0.1 s. The start
					// velocity is set once here, and Slamming then holds it.
					if(_timer <= 0.0f)
					{
						Owner.Velocity = _initialSlamVelocity;
						SetState(ESlamState.SLAMMING);
					}
				}
				break;
				case ESlamState.SLAMMING:
				{
					// SLAMMING has no timer; it leaves only through StopSlam followed by
					// UpdateStopSlam.
					Slamming(_continuingSlamForce);
				}
				break;
				case ESlamState.POSTSLAM:
				{
					if(_timer <= 0.0f)
					{
						SetState(ESlamState.COOLDOWN);
					}
				}
				break;
				case ESlamState.COOLDOWN:
				{
					if(_timer <= 0.0f)
					{
						SetState(ESlamState.READY);
					}
				}
				break;
				case ESlamState.READY:
				{
				}
				break;
			}
		}

		public override void UsePowerup(int powerUpId, int identifier, bool repeat = false, List<int> targets = null)
		{
			if (Owner.PowerupInventory > -1)
			{
				StopSlam();
			}

			base.UsePowerup(powerUpId, identifier, repeat, targets);
		}
		
		/// <summary>
		/// Outside airflow, any velocity.y at or above the start speed resets the whole velocity.
		/// With StartSlamSpeed -12, (3,-5) becomes (0,-12), while -20 is left alone. In airflow,
		/// the slam ends once the player stops falling. Then the slam ends after 0.5 s of
		/// non-negative velocity.y, and the force times deltaTime is added.
		/// </summary>
		private void Slamming(Vector2 continuingSlamForce)
		{
			if(_stopSlam)
			{
				return;
			}

			// Old behavior for other levels
			if( !(Owner.LevelMechanicControl) ||
				Owner.LevelMechanicControl.CurrentEffectType != LevelAreaEffect.VolcanoAirflow )
			{
				if(Owner.Velocity.y >= _initialSlamVelocity.y)
				{
					Owner.Velocity = _initialSlamVelocity;
				}
			}
			else
			{
				// Comparing against -float.Epsilon lets a velocity of exactly zero count as
				// stopped.
				if(Owner.Velocity.y >= -float.Epsilon)
				{
					StopSlam();
				}
			}

			float wantedStopSlamTimer = 0.5f;
			if(Owner.Velocity.y >= 0.0f)
			{
				_stopSlamTimer += Time.deltaTime;
				if(_stopSlamTimer > wantedStopSlamTimer)
				{
					StopSlam();
				}
			}
			else
			{
				_stopSlamTimer = 0.0f;
			}

			Owner.Velocity += continuingSlamForce * Time.deltaTime;
		}

		public override bool StartedSlamming()
		{
			return (State == ESlamState.PRESLAM);
		}

		/// <summary>
		/// stickyCheck also counts the wind-up and ignores a pending stop. The plain check, which
		/// gates SlamCollision, is true only mid-slam with no stop requested.
		/// </summary>
		public override bool IsSlamming(bool stickyCheck = false)
		{
			if(stickyCheck)
			{
				return ( State == ESlamState.SLAMMING || State == ESlamState.PRESLAM);
			}
			else
			{
				return ( State == ESlamState.SLAMMING && !_stopSlam);
			}
		}

		protected override void Update()
		{
			// UpdateSlam runs before UpdateStopSlam, so a stop raised inside Slamming takes effect
			// in the same frame.
			UpdateSlam();
			UpdateStopSlam();
			base.Update();
		}

		private void UpdateStopSlam()
		{
			if(_stopSlam)
			{
				// This also runs when StopSlam is called from READY, for example by UsePowerup or
				// OnEnterSwim, so the next slam waits out PostSlamTime and SlamCooldown.
				SetState(ESlamState.POSTSLAM);
				if(!Owner.IsFinished)
				{
					Owner.Spine.PlayFall( true, Owner );
				}
				_stopSlam = false;
			}
		}

		private void SetState(ESlamState state)
		{
			// Setting the current state again is ignored, so its timer is not restarted.
			if(state == State)
			{
				return;
			}
			else if(state == ESlamState.PRESLAM)
			{
				_timer = PreSlamTime;
			}
			else if(state == ESlamState.POSTSLAM)
			{
				_timer = PostSlamTime;
			}
			else if(state == ESlamState.COOLDOWN)
			{
				_timer = SlamCooldown;
			}
			else
			{
				_timer = 0.0f;
			}
			State = state;
		}

		/// <summary>
		/// A local slam needs READY and Owner.CanSlam(); the sound plays only when Owner.MainPlayer
		/// is set.
		/// </summary>
		public void Slam()
		{
			if(State != ESlamState.READY)
			{
				return;
			}
			
			if( !Owner.CanSlam() )
			{
				return;
			}

			Owner.SendSlamMessage();
			StartSlam();

			if(Owner.MainPlayer)
			{
				GameplaySound.PlaySound(Owner, GameplaySound.ESound.SLAM);
			}
		}

		private void StartSlam()
		{
			Owner.Spine.PlaySlam();
			SetState(ESlamState.PRESLAM);
		}

		public override void StopSlam()
		{
			_stopSlam = true;
		}

		/// <summary>
		/// Skips the READY and CanSlam checks used by Slam and refuses only when the owner is in
		/// goal.
		/// </summary>
		public override void SlamRemote()
		{
			if( GameController.IsInGoal(Owner) )
			{
				return;
			}
			
			base.SlamRemote();
			StartSlam();
		}
		
		public override void Down()
		{
			if(Owner.IsSwimming)
			{
				return;
			}

			Slam();
			base.Down();

			// The DOWN memory cell is added even when the slam was refused.
			PlayerAbilityBotv2.AddMemory(new PlayerAbilityBotv2.AIMemoryCell(PlayerAbilityBotv2.EAIAction.DOWN, Owner));
		}

		/// <summary>
		/// Checks run in order: no slam in goal or while swimming; allowed with no ground hit, when
		/// more than 0.75 above ground while rising, when more than 1.5 above ground, or on ground
		/// whose normal.y is below 0.7; otherwise the base decides. For example, ground 1.0 below
		/// while falling passes neither distance test.
		/// </summary>
		public override bool CanSlam()
		{
			if( GameController.IsInGoal(Owner) )
			{
				return false;
			}

			if(Owner.IsSwimming)
			{
				return false;
			}

			if( Owner.GroundHit.collider == null )
			{
				return true;
			}

			if(Owner.GroundHit.distance > PlayerRollSlamDistanceTrigger * 0.5f)
			{
				if( Owner.Velocity.y > 0.0f)
				{
					return true;
				}
			}

			if(Owner.GroundHit.distance > PlayerRollSlamDistanceTrigger)
			{
				return true;
			}

			if(Owner.GroundHit.normal.y < 0.7f)
			{
				return true;
			}

			return base.CanSlam();
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			if(IsSlamming(false))
			{
				SlamCollision(collision, true);
			}

			base.OnCollisionEnter2D(collision);
		}

		public override void OnCollisionStay2D(Collision2D collision) 
		{
			if(IsSlamming(false))
			{
				SlamCollision(collision, false);
			}

			base.OnCollisionStay2D (collision);
		}

		public override void OnRaceFinished()
		{
			base.OnRaceFinished ();
		}

		private void SlamCollision(Collision2D collision, bool enter)
		{
            // A LayerDeath contact clears any pending stop and runs one extra Slamming step, so
            // the slam continues.
            if(collision.gameObject.layer == LayerDeath)
            {
                _stopSlam = false;
                Slamming(_continuingSlamForce);

                if (Owner.MainPlayer)
                {
                    GameplaySound.PlaySound(Owner, GameplaySound.ESound.SLAMBREAK);
                }
            	return;
            }

			// The ray starts 0.49 times scale.y below the owner's center and is 0.5 long; a
			// LayerGround hit with an upward normal ends the slam.
			RaycastHit2D r = Physics2D.Raycast(Owner.transform.position - Vector3.up * 0.49f * Owner.transform.localScale.y, Vector2.down, 0.5f, 1 << LayerGround | 1 << LayerDeath);
			if( r && 
				r.collider && 
				r.collider.gameObject.layer == LayerGround && 
				r.distance < 0.55f &&
				!CheckNormalForSlaming(r.normal)
			   )
			{
				StopSlam();
			}
		}

		/// <summary>
		/// Returns true for normals with no upward part (y below float.Epsilon), meaning the slam
		/// may go on; a floor normal such as (0,1) returns false.
		/// </summary>
		public static bool CheckNormalForSlaming(Vector3 normal)
		{
			if(normal.y >= float.Epsilon)
			{
				return false;
			}

			return true;
		}

		public override void OnEnterSwim()
		{
			// Entering water ends any slam.
			StopSlam();
			base.OnEnterSwim();
		}
	}
}
