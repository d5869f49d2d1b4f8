/*
 * Bounces objects carrying the control component away from the pad surface, harder for a slamming
 * player, while keeping their horizontal speed. A player who has been rolling longer than
 * MinRollingTime is not bounced on touch. Instead the rolling surface is remembered, and
 * OnTouching bounces the player once their rolling time drops back. The velocity is assigned
 * directly, not added as a force.
 */
using UnityEngine; 
using com.syvefen.fra;
using Spine.Unity;

namespace com.syvefen.fra.gamePlay.objects {
	public class JumpPad : Pad

	{
		public float JumpForce = 10f;
		public float JumpForceSlamMultiplier = 1.5f;
		public float MinRollingTime = 0.1f;
		
		public bool BounceOnRollStop = false;
		Collider2D _lastRollingSurface = null;
		
		SkeletonAnimation _skeletonAnimation;

		public override void Awake()
		{
			base.Awake();

			_skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		}
		
		public override void Start ()
		{
			base.Start();
		}
		
		public override void Update ()
		{
			base.Update();
		}
		
		bool RollingCheck(Player p)
		{
			// Returns false while the player is rolling. Returning true clears the remembered
			// surface, so OnTouching stops checking.
			if(p.RollingTime() > MinRollingTime) {
				_lastRollingSurface = p.GroundHit.collider;
				return false;
			}
			
			_lastRollingSurface = null;
			return true;
		}
		
		protected override void OnTouching (GameObject go, Rigidbody2D body, Vector2 normal)
		{
			if(_lastRollingSurface) {
				Player p = go.GetComponent<Player>();
				if(p && RollingCheck(p)) {
					ApplyForce(p, body, -normal, 1.0f);
				}
			}
		}
		
		protected override void OnTouch (GameObject go, Rigidbody2D body, Vector2 normal)
		{
			// A zero contact normal falls back to the pad's down direction, so after negation the
			// bounce points along transform.up.
			if(normal == VZERO2) {
				normal = -transform.up;
			}
			
			Player p = go.GetComponent<Player>();
			LevelMechanicControlObject lm = go.GetComponent<LevelMechanicControlObject>();
			
			if(lm) {
				
				if(p && !RollingCheck(p)) {
					// Skips both the bounce and base.OnTouch for a player who is still rolling.
					return;	
				}
				
				ApplyForce(p, body, -normal, 1.0f);
				if(p) {
					
					p.OnEnterJumpPad();
					
				}
			}
			base.OnTouch (go, body, normal);
		}
		
		void ApplyForce(Player p, Rigidbody2D body, Vector3 normal, float effectMultiplier)
		{
			if(_skeletonAnimation != null) {
				_skeletonAnimation.state.SetAnimation(0, "bounce", false);
			}
			float jumpForce = JumpForce * effectMultiplier;
			if(p && p.IsSlamming(false)) {
				jumpForce *= JumpForceSlamMultiplier;
			}
			
			// Example: JumpForce 10, slamming with multiplier 1.5, and fixedDeltaTime 0.02 give
			// 0.3 along the normal, with the current x speed then added.
			Vector3 vel = normal * jumpForce * Time.fixedDeltaTime;
			
			if(p) {
				
				vel.x += p.Velocity.x;
				p.Velocity = vel;
			} else {
				vel.x += body.velocity.x;
				body.velocity = vel;
			}
		}
		

		
	}
}
