/*
 * Drives a powerup's rigidbody while its module is active. On the first active physics step it
 * applies a one-time torque and impulse. On every active step it applies a constant force,
 * acceleration along the current horizontal direction, a soft speed cap and a minimum spin. A
 * powerup with a negative Sticky freezes at its first contact and is held there, kinematic, until
 * OnStuckBreak releases it. IsStuck exposes the stuck time gathered so far. When the owner is
 * remote, the module is activated from OnRemoteActivate.
 */
using System;
using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.powerups
{
    public class PowerupModulePhysics:PowerupModule
	{
		private Vector2 _velocity = new Vector2();
        public float MaxSpeed;
        public float Acceleration;
        public float Torque;
        public float Sticky;
       	public float MinimumAngularVelocity;
		private bool _instant;
		private float _stuck;
		private Vector3 _stuckUp = Vector3.zero;
		private Vector3 _stuckPos = Vector3.zero;
		public Vector3 InstantForce = Vector3.zero;
		public Vector3 ConstantForce = Vector3.zero;
		private Vector3 VZERO = Vector3.zero;
		/// <summary>
		/// A negative value turns off the forced bounce in OnCollisionEnter2D.
		/// </summary>
		public float ForcedCollisionForce = -1;
		public bool StopOnDeactivate;
	
        protected override void Awake()
        {
			base.Awake();
			
			_delayedActivate = true;
		}
	
		public override void OnRemoteActivate()
		{
			// The owning client activates locally. Only clients that are not the owner activate
			// here, and only from START or INACTIVE.
			if (Owner.IsLocalPlayerNetwork() == false)
			{
				if ((State == EPowerupModuleState.START) || (State == EPowerupModuleState.INACTIVE))
				{
					Activate();
				}
			}
			
			base.OnRemoteActivate();
		}
		
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

			if (State == EPowerupModuleState.ACTIVE)
			{
				// _instant limits the torque and InstantForce to the first active step.
				if(_instant == false)
				{
					ApplyTorque(Torque);
					if(InstantForce != VZERO)
					{
						ApplyVelocity(InstantForce);
					}
					_instant = true;
				}
				
				if(ConstantForce != VZERO)
				{
					ApplyVelocity(ConstantForce);
				}

				if (Acceleration != 0)
				{
					_velocity = Powerup.Body.velocity;

					// Direction is +1 or -1 from the sign of the x velocity; zero counts as moving
					// right.
					Vector2 direction = new Vector3((_velocity.x < 0 ? -1 : 1), 0, 0);
					
					float acc = Acceleration;

					// Above MaxSpeed no acceleration is added, but the velocity is still written
					// back below.
					if (MaxSpeed != 0 && Math.Abs(_velocity.x) > MaxSpeed) acc = 0f;
					
					_velocity += acc * Time.deltaTime * direction;

					//If network game we can't check for stuck the same way because of latency
					//Set the angular velocity based on the direction instead
					if(MinimumAngularVelocity != 0)
					{
						// Moving right forces a negative spin of at least MinimumAngularVelocity,
						// and moving left a positive one. For example, with 200 while moving
						// right, -50 becomes -200 but -300 is left alone.
						if (direction.x > 0)
						{
							if(Powerup.Body.angularVelocity >-MinimumAngularVelocity)
							{
								Powerup.Body.angularVelocity = -MinimumAngularVelocity;
							}
						}
						else
						{
							if (Powerup.Body.angularVelocity < MinimumAngularVelocity)
							{
								Powerup.Body.angularVelocity = MinimumAngularVelocity;
							}
						}
					}
					
					Powerup.Body.velocity = _velocity;
				}
				
				if (MaxSpeed != 0)
				{
					_velocity = Powerup.Body.velocity;
				
					// Above the cap, x speed decays 1% per step and snaps to the cap if it would
					// fall below it. For example, with a cap of 10, 10.05 becomes 9.95 and is then
					// set to 10.
					if (Math.Abs(_velocity.x) > MaxSpeed)
					{
						_velocity.x *= 0.99f;

						if(Math.Abs(_velocity.x) < MaxSpeed)
						{
							_velocity.x = (_velocity.x < 0f ? -MaxSpeed : MaxSpeed);
						}
						
						Powerup.Body.velocity = _velocity;
					}
				}

				if (_stuck > 0)
				{
					// While stuck, the body is pinned to the recorded position and normal on every
					// step.
					UpdateStuck();
				}
			}
        }

        protected override void UpdateModule()
        {
            base.UpdateModule();
		}

		private void UpdateStuck()
		{
			_stuck += Time.deltaTime;
			
			Powerup.Body.transform.position = _stuckPos;
			Powerup.Body.transform.up = _stuckUp;
			Powerup.Body.isKinematic = true;
		}

		private void Stuck(Collision2D c)
		{
			// Only the first contact of the first collision is recorded; collisions while stuck
			// are ignored. OnStuck raises the timer above zero so that FixedUpdate keeps pinning.
			if (_stuck <= 0.0f)
			{
				_stuckUp = c.contacts[0].normal;
				_stuckPos = c.contacts[0].point;

				OnStuck();

				// Registers the powerup with a Breakable surface it stuck to.
				BreakableCheck(c.gameObject);
			}
		}
		
		public override void OnStuckBreak()
		{
			Powerup.Body.isKinematic = false;
			_stuck = 0;
		}

		private void BreakableCheck(GameObject go)
		{
			Breakable b = go.GetComponent<Breakable>();
			
			if (b)
			{
				b.AddNotify(Powerup);
			}
		}

        public override void OnStuck()
        {
			_stuck += Time.deltaTime;

			base.OnStuck();
		}
		
        public override void OnCollisionEnter2D(Collision2D c)
        {
            if (Sticky < 0.0f)
            {
	            Stuck(c);
            }

	        if (ForcedCollisionForce >= 0f)
	        {
		        Vector3 force = c.contacts[0].normal*ForcedCollisionForce;

		        // Only an upward force is used, and it replaces the vertical speed. A normal of
		        // (0,1) with force 5 sets y velocity to 5, while sideways or downward normals
		        // change nothing.
		        if (force.y > 0)
		        {
			        Vector3 vel = Powerup.Body.velocity;
			        vel.y = force.y;
			        Powerup.Body.velocity = vel;
		        }
	        }
		
            base.OnCollisionEnter2D(c);
        }

		public override float IsStuck()
		{
			return _stuck;
		}
		
        public override void OnCollisionStay2D(Collision2D c)
		{
		}

		public override void OnPowerupDeactivate()
		{
			base.OnPowerupDeactivate();
			
			if (StopOnDeactivate)
			{
				// Zeroing velocity and gravity leaves the body where it stopped.
				Powerup.Body.velocity = Vector2.zero;
				Powerup.Body.gravityScale = 0;
			}
		}
		
		private void ApplyVelocity(Vector3 velocity)
		{
			Powerup.ApplyVelocity(velocity);
		}
		
		private void ApplyTorque(float t)
		{
			Powerup.ApplyTorque(t);
		}
    }
}
