/*
 * Extends running with swimming. While the owner is swimming, Update feeds the spine a normalized
 * speed, and FixedUpdate scales velocity by WaterDrag each physics step. Up and Down, only while
 * touching water, steer an acceleration angle and push vertical speed within ±MaxYSpeed.
 * OnEnterSwim or a respawn in water switch the model to the swim animation and lower it; OnGround
 * out of water or OnExitSwim switch it back to running. The _swimming flag keeps each transition
 * from repeating.
 */
using UnityEngine;
using com.syvefen.fra.utils;
using com.syvefen.fra.spine;

namespace com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilitySwim : PlayerAbilityRun 
	{
		
		/// <summary>
		/// Copy of Acceleration taken in Awake, before the base class runs.
		/// </summary>
		private Vector2 _baseAcceleration;
		
		/// <summary>
		/// current move angle.
		/// </summary>
		private float _accelerationAngle;
		
		/// <summary>
		/// max angle for soop.
		/// </summary>
		public float MaxAccelerationAngle;
		
		/// <summary>
		/// change for each call.
		/// </summary>
		public float AccelerationAngleChange;
		
		public Vector2 WaterDrag;
		
		public float SpeedYBoost;

		public float MinSwimAnimationSpeed = 1.0f;
		
		public float MaxYSpeed;
		
		public ParticleSystem OnEnterWaterParticleSystem;

		private ParticleSystem _onEnterWaterParticleSystem;

		private bool _touchingWater;

		/// <summary>
		/// True between EnterSwim and ExitSwim; it guards both against running twice.
		/// </summary>
		private bool _swimming;

		protected override void Awake()
		{
			// Remember..
			_baseAcceleration = Acceleration;

			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			if(Owner.IsSwimming == false)
			{
				return;
			}
			
			// The speed sent to the spine is at least MinSwimAnimationSpeed, and backward motion
			// uses twice MaxSpeed. After dividing by MaxSpeed, velocity.x 5 with MaxSpeed 10 gives
			// 0.5, and any negative x gives 2.
			float animX = Mathf.Max(Owner.Velocity.x, MinSwimAnimationSpeed);
			if(Owner.Velocity.x < 0.0f)
			{
				animX = MaxSpeed * 2.0f;
			}
			Owner.Spine.SetPlayerSpeed( animX / MaxSpeed, Owner.Velocity.y );

			UpdateHold();

			UpdateDrag();

			base.Update();
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			
			if(Owner.IsSwimming == false)
			{
				return;
			}

			// Drag is applied after the base physics step.
			UpdateWaterDrag();
		}
		
		private void UpdateWaterDrag()
		{
			// Scales each axis every fixed step; with WaterDrag (0.98, 0.9), a velocity of (10, 5)
			// becomes (9.8, 4.5).
			Owner.Velocity = Vector2.Scale(Owner.Velocity, WaterDrag);
		}

		public override void OnRespawn()
		{
			EnterSwim();
			base.OnRespawn();
		}

		/// <summary>
		/// Returns the angle limited to ±MaxAccelerationAngle without changing _accelerationAngle,
		/// so the stored value can grow past the limit.
		/// </summary>
		private float ClampAccelerationAngle()
		{
			float result = _accelerationAngle;
			
			if(_accelerationAngle < -MaxAccelerationAngle)
			{
				result = -MaxAccelerationAngle;
			}
			else if(_accelerationAngle > MaxAccelerationAngle)
			{
				result = MaxAccelerationAngle;
			}
			
			return result;
		}
		
		private void UpdateAccelerationVector(float angleChange)
		{
			// only calculate the vectors while touching water..
			if(_touchingWater == false)
			{
				return;
			}
			
			// Pressing the same way again accumulates, while reversing restarts from a single
			// step; an angle of 30 with a change of -10 becomes -10, not 20. Zero counts as either
			// side.
			if( (_accelerationAngle >= 0.0f && angleChange >= 0.0f) ||
			   	(_accelerationAngle <= 0.0f && angleChange <= 0.0f)
			  )
			{
				_accelerationAngle += angleChange;
			}
			else
			{
				_accelerationAngle = angleChange;
			}
			
			float angle = ClampAccelerationAngle();
			Vector2 acceleration = _baseAcceleration.RotateVector2AroundZ(angle);
			
			// The boost scales by the ratio of the step to AccelerationAngleChange, so Up adds
			// SpeedYBoost and Down subtracts it; AccelerationAngleChange must be nonzero.
			float speedY = Owner.Velocity.y + SpeedYBoost * (angleChange / AccelerationAngleChange);
			
			if(speedY > MaxYSpeed)
			{
				speedY = MaxYSpeed;
			}
			else if(speedY < -MaxYSpeed)
			{
				speedY = -MaxYSpeed;
			}
			
			Owner.Velocity = new Vector2(Owner.Velocity.x, speedY);
		}

		public override void Down()
		{
			UpdateAccelerationVector(-AccelerationAngleChange);
			base.Down();
		}

		public override void Up()
		{
			UpdateAccelerationVector(AccelerationAngleChange);
			base.Up();
		}

		public override bool CanJump()
		{
			if( Owner.IsSwimming )
			{
				return false;
			}

			return base.CanJump();
		}

		public override bool CanSlam()
		{
			// Touching water blocks slams even before swimming starts.
			if( _touchingWater )
			{
				return false;
			}

			return base.CanSlam();
		}

		public override bool CanRoll()
		{
			if( Owner.IsSwimming )
			{
				return false;
			}

			return base.CanRoll();
		}

		/// <summary>
		/// Acceleration is allowed only while swimming.
		/// </summary>
		public override bool CanAccelerate()
		{
			if( Owner.IsSwimming )
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// The splash is instantiated once at the owner's position and parented to it, then reused.
		/// Turning it off stops it only while it is playing.
		/// </summary>
		private void OnEnterWaterParticles( bool b )
		{
			if( OnEnterWaterParticleSystem == null)
			{
				return;
			}

			if( b )
			{
				if( _onEnterWaterParticleSystem == null )
				{
					_onEnterWaterParticleSystem = Instantiate(OnEnterWaterParticleSystem);
					_onEnterWaterParticleSystem.transform.position = Owner.transform.position;

					_onEnterWaterParticleSystem.transform.SetParent(Owner.transform);
				}

				if( _onEnterWaterParticleSystem != null && _onEnterWaterParticleSystem.isPlaying == false)
				{
					_onEnterWaterParticleSystem.Play();
				}
			}
			else
			{
				if(_onEnterWaterParticleSystem != null && _onEnterWaterParticleSystem.isPlaying)
				{
					_onEnterWaterParticleSystem.Stop();
				}
			}

		}

		private void EnterSwim()
		{
			if( Owner == null || Owner.IsGhost )
			{
				return;
			}

			if( Owner.IsSwimming == false )
			{
				return;
			}

			if( _swimming )
			{
				return;
			}
			
			_swimming = true;

			// Velocity is scaled once on entry by the level's EntrySpeedReduction, which requires
			// Owner.LevelMechanicControl to be set.
			Owner.Velocity = Vector2.Scale( Owner.Velocity, Owner.LevelMechanicControl.Swimming.EntrySpeedReduction);
			
			Vector3 pos = Owner.PlayerModel.transform.localPosition;
			// Sinks the model to local y -0.35; ExitSwim restores it to 0.
			pos.y = -0.35f;
			Owner.SetTargetPlayerModelPosition(pos);
			
			Owner.Spine.SetBaseMovementAnimation( SpineAnimationHandler.AnimationState.Swimming );
			Owner.Spine.PlayBaseMovementAnimation( false, Owner );
		}
		
		
		public override void OnTouchWater()
		{
			OnEnterWaterParticles(true);

			_touchingWater = true;
		}
		
		public override void OnUnTouchWater()
		{
			_touchingWater = false;
		}

		public override void OnEnterSwim()
		{
			OnEnterWaterParticles(false);
			EnterSwim();
			base.OnEnterSwim ();
		}

		public override void OnGround(bool landed, Vector3 normal)
		{
			// This override does not call the base; landing out of water only ends swimming.
			if(Owner.IsSwimming == false)
			{
				ExitSwim();
			}
		}

		private void ExitSwim()
		{
			if(_swimming == false)
			{
				return;
			}

			if( Owner == null || Owner.IsGhost )
			{
				return;
			}

			_swimming = false;

			Vector3 pos = Owner.PlayerModel.transform.localPosition;
			pos.y = 0.0f;
			Owner.SetTargetPlayerModelPosition(pos);
			
			Owner.Spine.SetBaseMovementAnimation( SpineAnimationHandler.AnimationState.Running );
			Owner.Spine.PlayBaseMovementAnimation( false, Owner );

			OnEnterWaterParticles(false);
		}

		public override void OnExitSwim ()
		{
			ExitSwim ();
			base.OnExitSwim ();
		}
	}
}
