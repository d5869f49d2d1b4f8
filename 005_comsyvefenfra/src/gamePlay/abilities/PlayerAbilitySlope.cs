/*
 * Tilts the player's model to follow what is under it. Each frame Owner.Slope is slerped toward a
 * target normal, and the model is rotated by the angle between Slope and the owner's up axis. The
 * target depends on state: the ground normal when frozen, the velocity direction when swimming,
 * straight up after AirResetTime in the air or while floating, and otherwise the last normal
 * recorded by OnCollisionStay2D. Normals steeper than MinNormal are clamped to a 45 degree lean.
 */
using UnityEngine;
using com.syvefen.fra.model;

namespace com.syvefen.fra.gamePlay.abilities
{
	public class PlayerAbilitySlope : PlayerAbility 
	{
		private const int LayerGround = 11;
		private const int LayerDeath = 14;

		public float Speed = 10.0f;
		public float AirSpeed = 2.0f;

		public float AirResetTime = 0.1f;
		/// <summary>
		/// Grows in every Update and is zeroed by ground or death-layer contact in
		/// OnCollisionStay2D.
		/// </summary>
		private float _inAirTime;

		public float DetectionNormal = 0.2f;

		/// <summary>
		/// min normal for the model.
		/// </summary>
		public float MinNormal = 0.7f;

		/// <summary>
		/// _lastNormal is the clamped contact normal; _lastgood is the fallback used when Slope
		/// gets too steep with no ground hit.
		/// </summary>
		private Vector3 _lastNormal = Vector3.up;
		private Vector3 _lastgood = Vector3.up;

		protected override void Start()
		{
			PlayerAbilityGround.Register(1.0f);
			base.Start();
		}
		
		protected override void Update()
		{
			UpdateSlope();
			base.Update();
			_inAirTime += Time.deltaTime;
		}

		/// <summary>
		/// Blends the model's local position from the previous target to the current one over 0.5
		/// s; 0.25 s after a new target, the model sits halfway.
		/// </summary>
		private void UpdatePlayerModelPosition()
		{
			if(Owner.PlayerModel)
			{	
				float time = 0.5f;
				float t = Mathf.Clamp01( Owner.TimeSinceSetTargetModelPosition / time );
				Owner.PlayerModel.localPosition = Vector3.Lerp( Owner.PrevTargetPlayerModelPosition, Owner.GetTargetPlayerModelPosition(), t );
			}
		}

		private void UpdateWaterSlope()
		{
			// Slope while swimming
			if(Owner.Velocity.x > 2.0f || Mathf.Abs(Owner.Velocity.y) > 2.0f)
			{
				if(Owner.Velocity.x > 0.0f)
				{
					Vector2 sv = new Vector2(-Owner.Velocity.y, Owner.Velocity.x);
					Owner.Slope = Vector3.Slerp( Owner.Slope, sv.normalized, Time.deltaTime * Speed );
					return;
				}
			}

			Owner.Slope = Vector3.Slerp( Owner.Slope, Vector2.up, Time.deltaTime * Speed );
		}

		private void UpdateFrozenSlope()
		{
			if(Owner.GroundHit.collider)
			{
				if(Owner.GroundHit.distance < 1.0f)
				{
					Owner.Slope = Vector3.Slerp( Owner.Slope, Owner.GroundHit.normal, Time.deltaTime * Speed );
				}
			}
		}

		private void UpdateSlope()
		{
			if(Owner.Frozen)
			{
				UpdateFrozenSlope();
			}
			else if(Owner.IsSwimming)
			{
				UpdateWaterSlope();
			}
			else
			{
				if(_inAirTime > AirResetTime || Owner.IsFloating)
				{
					Owner.Slope = Vector3.Slerp( Owner.Slope, Vector3.up, Time.deltaTime * AirSpeed );
				}
				else
				{
					Owner.Slope = Vector3.Slerp( Owner.Slope, _lastNormal, Time.deltaTime * Speed );
				}
				
				// Steeper than MinNormal, the last good ground normal is used instead; a steep one
				// is clamped to (+/-0.7, 0.7), a 45 degree lean to the same side.
				if(Owner.Slope.y < MinNormal)
				{
					RaycastHit2D hit = Owner.GroundHit;
					
					if(hit.collider == null)
					{
						Owner.Slope = _lastgood;
					}
					else
					{
						_lastgood = Owner.GroundHit.normal;
					}
					
					
					if(_lastgood.y < MinNormal)
					{
						_lastgood.x = Mathf.Sign(_lastgood.x) * MinNormal;
						_lastgood.y = MinNormal;
					}
				}
			}

			if(Owner.OnPodium)
			{
				Owner.Slope = Vector3.up;
			}

			// Vector3.Angle is unsigned, so the sign comes from Slope.x; leaning right gives a
			// negative z rotation.
			float a = Vector3.Angle( Owner.transform.up, Owner.Slope );
			if(Owner.Slope.x > 0.0f)
			{
				a = -a;
			}

			if(Owner.PlayerModel)
			{
				Owner.PlayerModel.rotation = Quaternion.Euler( 0, 0, a );
			}
		}

		private void OnDrawGizmos()
		{
		}

		/// <summary>
		/// Any contact with ground or death layers counts as grounded and refreshes the stored
		/// normal.
		/// </summary>
		public override void OnCollisionStay2D(Collision2D collision) 
		{
			if(collision.gameObject.layer == LayerGround || collision.gameObject.layer == LayerDeath)
			{
				_inAirTime = 0.0f;

				RaycastHit2D hit = Owner.GroundHit;
				if(hit.collider)
				{
					_lastNormal = Owner.GroundHit.normal;
					
					if(_lastNormal.y < MinNormal)
					{
						_lastNormal.x = Mathf.Sign(_lastNormal.x) * MinNormal;
						_lastNormal.y = MinNormal;
					}
				}
			}
		}
	}
}
