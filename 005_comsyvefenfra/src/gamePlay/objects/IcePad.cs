/*
 * An ice surface pad that puts a control object into ice mode on touch and takes it out on leave,
 * when its ice setting is enabled. A player slamming onto a slope falling to the right is taken
 * out of the slam and sent down the slope. Their speed comes from a curve evaluated at the slope
 * normal's x.
 */
using UnityEngine;
using com.syvefen.fra;

namespace com.syvefen.fra.gamePlay.objects {
	public class IcePad : Pad

	{
		const int LEVELOBJECTMASK = 65536; //16
		public float SlamDownwardIceVelocityBonus;
		public AnimationCurve xNormalSpeedTapeoff;
		
		protected override void OnTouching (GameObject go, Rigidbody2D body, Vector2 normal)
		{

		}
		
		protected override void OnTouch (GameObject go, Rigidbody2D body, Vector2 normal)
		{
			Player player = go.GetComponent<Player>();
			LevelMechanicControlObject lm = go.GetComponent<LevelMechanicControlObject>();
			
			if(lm && lm.IcePad.Enabled) {
				

				lm.EnterIcePad();
				
				// bonus effect
				if(player && player.IsSlamming(true)) {
					
					// The ray starts just below the player's centre, scaled by its height, and
					// checks up to 5 units down on the masked layer only.
					RaycastHit2D slamhit = Physics2D.Raycast(player.transform.position - (Vector3.up * 0.49f * player.transform.localScale.y), Vector2.down, 5.0f, LEVELOBJECTMASK);
					// if the gradient is only slighlty down, don't boost.
					if(slamhit.normal.y > 0.1f) {
						// Only normals leaning right pass, so slopes falling to the left are not
						// boosted.
						if(slamhit.normal.x > 0.1f) {
							player.StopSlam();
							float mod = xNormalSpeedTapeoff.Evaluate(slamhit.normal.x); // 0.707 quite often...
							// Turning the normal (x, y) into (y, -x) gives the downhill direction.
							// Example: normal (0.707, 0.707) gives (0.707, -0.707), scaled by the
							// curve value and the bonus.
							Vector2 nv = (new Vector2(slamhit.normal.y, -slamhit.normal.x)).normalized * mod * SlamDownwardIceVelocityBonus;
							player.Velocity = nv;
						}
					}
				}
			}
			base.OnTouch (go, body, normal);
		}
		
		protected override void OnLeave(GameObject go, Rigidbody2D body, Vector2 normal)
		{
			Player player = go.GetComponent<Player>();
			LevelMechanicControlObject lm = go.GetComponent<LevelMechanicControlObject>();
			
			if(lm && lm.IcePad.Enabled) {
				lm.ExitIcePad();
			}
			base.OnLeave (go, body, normal);
		}
		
	}
}
